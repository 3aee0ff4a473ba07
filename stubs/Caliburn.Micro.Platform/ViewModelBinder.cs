// Stand-in for the WPF half of Caliburn.Micro, written from the calls this program makes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>
    /// Joins a view to its view model: data context, the view-aware hook, the window title and the
    /// naming conventions (an element named like a property binds its main property to it; a
    /// button named like a method calls it).
    /// </summary>
    public static class ViewModelBinder
    {
        private static readonly DependencyProperty IsBoundProperty = DependencyProperty.RegisterAttached(
            "IsBound", typeof(bool), typeof(ViewModelBinder), new PropertyMetadata(false));

        public static void Bind(object viewModel, DependencyObject view, object context)
        {
            if (view is FrameworkElement element)
            {
                element.DataContext = viewModel;
            }

            (viewModel as IViewAware)?.AttachView(view, context);

            if (view is Window window && viewModel is IHaveDisplayName &&
                BindingOperations.GetBindingBase(window, Window.TitleProperty) == null)
            {
                window.SetBinding(Window.TitleProperty,
                    new Binding(nameof(IHaveDisplayName.DisplayName)) { Mode = BindingMode.OneWay });
            }

            if (view is FrameworkElement root && !(bool)root.GetValue(IsBoundProperty))
            {
                root.SetValue(IsBoundProperty, true);
                foreach (var named in NamedElements(root).ToList())
                {
                    ApplyConvention(viewModel, named);
                }
            }
        }

        private static IEnumerable<FrameworkElement> NamedElements(DependencyObject parent)
        {
            foreach (var child in LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>())
            {
                var element = child as FrameworkElement;
                if (element != null && !string.IsNullOrEmpty(element.Name))
                {
                    yield return element;
                }

                // A nested view with its own data context binds itself.
                if (element != null && element.ReadLocalValue(FrameworkElement.DataContextProperty) != DependencyProperty.UnsetValue)
                {
                    continue;
                }

                foreach (var descendant in NamedElements(child))
                {
                    yield return descendant;
                }
            }
        }

        private static void ApplyConvention(object viewModel, FrameworkElement element)
        {
            var type = viewModel.GetType();
            var name = element.Name;

            if (element is ButtonBase button && !(element is ToggleButton))
            {
                // This stub hooks only parameterless public methods and looks for the guard only
                // as a CanX property. Caliburn.Micro also fills method parameters from elements
                // named like them and accepts a CanX guard method.
                var method = type.GetMethods().FirstOrDefault(m => m.Name == name && !m.IsSpecialName && m.GetParameters().Length == 0);
                if (method != null && !IsSet(button, ButtonBase.CommandProperty))
                {
                    button.Click += async (s, e) => await InvokeAsync(method, viewModel, new object[0]);
                    if (FindProperty(type, "Can" + name) != null)
                    {
                        button.SetBinding(UIElement.IsEnabledProperty, new Binding("Can" + name) { Mode = BindingMode.OneWay });
                    }
                }

                return;
            }

            var property = FindProperty(type, name);
            if (property == null)
            {
                return;
            }

            switch (element)
            {
                case TextBox textBox:
                    SetBinding(textBox, TextBox.TextProperty, property, UpdateSourceTrigger.PropertyChanged);
                    break;
                case ToggleButton toggleButton:
                    SetBinding(toggleButton, ToggleButton.IsCheckedProperty, property);
                    break;
                case TextBlock textBlock:
                    SetBinding(textBlock, TextBlock.TextProperty, property);
                    break;
                case RangeBase rangeBase:
                    SetBinding(rangeBase, RangeBase.ValueProperty, property);
                    break;
                case ItemsControl itemsControl:
                    BindItems(type, itemsControl, property);
                    break;
                case ContentControl contentControl:
                    if (property.PropertyType == typeof(string) || property.PropertyType.IsValueType)
                    {
                        SetBinding(contentControl, ContentControl.ContentProperty, property);
                    }
                    else if (!IsSet(contentControl, ContentControl.ContentProperty))
                    {
                        SetBinding(contentControl, View.ModelProperty, property);
                    }

                    break;
            }
        }

        private static void BindItems(Type type, ItemsControl itemsControl, PropertyInfo property)
        {
            if (IsSet(itemsControl, ItemsControl.ItemsSourceProperty) || itemsControl.Items.Count > 0)
            {
                return;
            }

            SetBinding(itemsControl, ItemsControl.ItemsSourceProperty, property);

            if (itemsControl is Selector selector)
            {
                // This removes just one trailing s, so Categories gives Categorie and no
                // SelectedCategory is found. Caliburn.Micro's singularizing turns a final ies into
                // y.
                var single = property.Name.EndsWith("s") ? property.Name.Substring(0, property.Name.Length - 1) : property.Name;
                var selected = new[] { "Selected", "Active", "Current" }
                    .Select(prefix => FindProperty(type, prefix + single))
                    .FirstOrDefault(p => p != null);
                if (selected != null)
                {
                    SetBinding(selector, Selector.SelectedItemProperty, selected);
                }
            }

            var hasItemTemplate = itemsControl.ItemTemplate != null || itemsControl.ItemTemplateSelector != null ||
                                  !string.IsNullOrEmpty(itemsControl.DisplayMemberPath);
            if (itemsControl is TabControl tabControl)
            {
                if (!hasItemTemplate)
                {
                    var header = new FrameworkElementFactory(typeof(TextBlock));
                    header.SetBinding(TextBlock.TextProperty, new Binding(nameof(IHaveDisplayName.DisplayName)) { Mode = BindingMode.OneWay });
                    tabControl.ItemTemplate = new DataTemplate { VisualTree = header };
                }

                if (tabControl.ContentTemplate == null && tabControl.ContentTemplateSelector == null)
                {
                    tabControl.ContentTemplate = ViewTemplate();
                }
            }
            else if (property.Name == "Items" && !hasItemTemplate)
            {
                itemsControl.ItemTemplate = ViewTemplate();
            }
        }

        /// <summary>
        /// A template showing the located view of each item through <see cref="View.ModelProperty"/>.
        /// </summary>
        private static DataTemplate ViewTemplate()
        {
            var host = new FrameworkElementFactory(typeof(ContentControl));
            host.SetBinding(View.ModelProperty, new Binding());
            host.SetValue(Control.IsTabStopProperty, false);
            host.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
            host.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Stretch);
            return new DataTemplate { VisualTree = host };
        }

        private static void SetBinding(FrameworkElement element, DependencyProperty dp, PropertyInfo property,
            UpdateSourceTrigger trigger = UpdateSourceTrigger.Default)
        {
            if (IsSet(element, dp))
            {
                return;
            }

            var writable = property.CanWrite && property.GetSetMethod() != null && dp != View.ModelProperty &&
                           dp != ItemsControl.ItemsSourceProperty && dp != ContentControl.ContentProperty;
            element.SetBinding(dp, new Binding(property.Name)
            {
                Mode = writable ? BindingMode.TwoWay : BindingMode.OneWay,
                UpdateSourceTrigger = trigger
            });
        }

        private static bool IsSet(DependencyObject d, DependencyProperty dp) =>
            d.ReadLocalValue(dp) != DependencyProperty.UnsetValue;

        private static PropertyInfo FindProperty(Type type, string name) =>
            type.GetProperties().FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);

        /// <summary>
        /// Calls the method, waits for a returned task, and rethrows the method's own exception.
        /// </summary>
        internal static async Task InvokeAsync(MethodInfo method, object target, object[] args)
        {
            object result;
            try
            {
                result = method.Invoke(target, args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }

            if (result is Task task)
            {
                await task;
            }
        }
    }
}
