/*
 * Code-behind for a WPF control that starts collapsed and is shown or hidden with Ctrl+D. Setting
 * Window on an instance adds a KeyDown handler to that window. The handler toggles the visibility
 * of every DevControl in the window's visual tree, not just the one that registered it. IsDebug is
 * read-only from outside, and IsDemo is a plain bindable flag.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Zalrevel;
using Zalrevel.Extensions;

namespace Dorrimex.UserControls
{
    /// <summary>
    /// Interaction logic for DevControl.xaml
    /// </summary>
    public partial class DevControl
    {
        #region Members

        /// <summary>
        /// Registered read-only, so outside code can read and bind IsDebug, but only code holding
        /// this key can change it. Here that is the protected setter.
        /// </summary>
        private static readonly DependencyPropertyKey IsDebugPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(IsDebug), typeof(bool), typeof(DevControl), new PropertyMetadata(false));

        public static readonly DependencyProperty IsDebugProperty = IsDebugPropertyKey.DependencyProperty;
        public static readonly DependencyProperty IsDemoProperty =
            DependencyProperty.Register(nameof(IsDemo), typeof(bool), typeof(DevControl), new PropertyMetadata(false));

        public static readonly DependencyProperty WindowProperty =
            DependencyProperty.Register(nameof(Window), typeof(Window), typeof(DevControl),
                new PropertyMetadata(null, WindowPropertyChangedCallback));

        #endregion

        #region Constructor

        /// <summary>
        /// Overrides the inherited Visibility default for this type only, so every instance starts
        /// Collapsed until the shortcut shows it.
        /// </summary>
        static DevControl()
        {
            UIElement.VisibilityProperty.OverrideMetadata(
                typeof(DevControl),
                new PropertyMetadata(Visibility.Collapsed)
            );
        }

        public DevControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        public bool IsDebug
        {
            get => (bool)GetValue(IsDebugProperty);
            protected set => SetValue(IsDebugPropertyKey, value);
        }

        public bool IsDemo
        {
            get => (bool)GetValue(IsDemoProperty);
            set => SetValue(IsDemoProperty, value);
        }

        public Window Window
        {
            get => (Window)GetValue(WindowProperty);
            set => SetValue(WindowProperty, value);
        }

        #endregion

        #region PropertyChangeCallbacks

        /// <summary>
        /// Runs each time Window is set to a new value, and adds a handler to the new window.
        /// </summary>
        private static void WindowPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wnd = (Window)e.NewValue;

            wnd.KeyDown += delegate(object sender, KeyEventArgs args)
            {
                // Modifiers must equal Control exactly, so Ctrl+Shift+D or Ctrl+Alt+D does
                // nothing.
                if (args.Key == Key.D && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    var list = wnd.FindVisualChildren<DevControl>().ToList();
                    // Each control flips on its own state. A visible one collapses, and any other
                    // state, Hidden included, becomes Visible.
                    list.ForEach(control => control.Visibility = control.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible);
                    // Handled keeps the handlers of other controls hooked to the same window from
                    // flipping them back.
                    args.Handled = true;
                }
            };
        }

        #endregion
    }
}
