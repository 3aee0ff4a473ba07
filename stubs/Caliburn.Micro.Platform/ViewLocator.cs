// Stand-in for the WPF half of Caliburn.Micro, written from the calls this program makes.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    /// <summary>
    /// Finds the view of a view model by its full name:
    /// <c>X.ViewModels.A.BViewModel</c> → <c>X.Views.A.BView</c>.
    /// </summary>
    public static class ViewLocator
    {
        /// <summary>
        /// The full name of the view type for the given view model type.
        /// </summary>
        public static string GetViewTypeName(Type modelType)
        {
            var name = modelType.FullName ?? modelType.Name;
            var lastDot = name.LastIndexOf('.');
            var nameSpace = lastDot < 0 ? "" : name.Substring(0, lastDot + 1);
            var typeName = name.Substring(lastDot + 1);

            nameSpace = ("." + nameSpace).Replace(".ViewModels.", ".Views.").Substring(1);
            if (typeName.EndsWith("ViewModel", StringComparison.Ordinal))
            {
                typeName = typeName.Substring(0, typeName.Length - "Model".Length);
            }

            return nameSpace + typeName;
        }

        /// <summary>
        /// Reuses the model's detached view when it has one, otherwise creates the view found by
        /// <see cref="GetViewTypeName"/>; a TextBlock says so when there is none.
        /// </summary>
        public static UIElement LocateForModel(object model, DependencyObject displayLocation, object context)
        {
            if ((model as IViewAware)?.GetView(context) is FrameworkElement cached && !(cached is Window) &&
                cached.Parent == null)
            {
                return cached;
            }

            var viewTypeName = GetViewTypeName(model.GetType());
            var viewType = AssemblySource.Instance
                .Select(a => a.GetType(viewTypeName))
                .FirstOrDefault(t => t != null && typeof(UIElement).IsAssignableFrom(t) && !t.IsAbstract);

            return viewType != null
                ? (UIElement)Activator.CreateInstance(viewType)
                : new TextBlock { Text = $"Cannot find view for {model.GetType()}." };
        }
    }
}
