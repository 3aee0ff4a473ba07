// Stand-in for the WPF half of Caliburn.Micro, written from the calls this program makes.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    /// <summary>
    /// Design-mode check and the <c>View.Model</c> attached property, which shows the located and
    /// bound view of its value as the content of a ContentControl.
    /// </summary>
    public static class View
    {
        private static bool? _inDesignMode;

        public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
            "Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

        public static bool InDesignMode =>
            _inDesignMode ??= DesignerProperties.GetIsInDesignMode(new DependencyObject());

        public static object GetModel(DependencyObject d) => d.GetValue(ModelProperty);

        public static void SetModel(DependencyObject d, object value) => d.SetValue(ModelProperty, value);

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var contentControl = (ContentControl)d;
            if (e.NewValue == null)
            {
                contentControl.Content = null;
                return;
            }

            var view = ViewLocator.LocateForModel(e.NewValue, d, null);
            ViewModelBinder.Bind(e.NewValue, view, null);
            contentControl.Content = view;
        }
    }
}
