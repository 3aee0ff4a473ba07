/*
 * Provides a borderless window whose frame, resizing and maximizing are handled by a
 * WindowChromeBehavior attached in the constructor. Its own dependency properties are bound onto
 * that behavior, so settings made on the window reach the chrome. Minimize, maximize, restore and
 * close are exposed as the standard SystemCommands, with CanExecute rules derived from ResizeMode
 * and WindowState. Changes to either property push the same rules into the behavior and ask WPF to
 * requery the commands. Once the template is applied, a title-bar border named PART_TitleBarBorder
 * gets dragging, double-click maximize/restore and a right-click system menu, while Escape and
 * Ctrl+F are handled in OnKeyDown.
 */
namespace Zalrevel.Controls {
    using System;
    using System.Reflection;
    using System.Security;
    using System.Security.Permissions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using ControlzEx.Behaviors;
    using ControlzEx.Native;
    using ControlzEx.Standard;
    using Microsoft.Xaml.Behaviors;
    using Zalrevel.Extensions;
    using Binding = System.Windows.Data.Binding;

    public class DalnonexWindow : Window {
        /// <summary>
        /// CloseOnEscape is registered without metadata, so it defaults to false and Escape does
        /// nothing until it is set.
        /// </summary>
        public static readonly DependencyProperty CloseOnEscapeProperty;

        public static readonly DependencyProperty HeaderProperty;

        public static readonly DependencyProperty ShowSystemButtonsProperty;

        public static readonly DependencyProperty IgnoreTaskbarOnMaximizeProperty;

        public static readonly DependencyProperty ResizeBorderThicknessProperty;

        public static readonly DependencyProperty KeepBorderOnMaximizeProperty;

        public static readonly DependencyProperty TryToBeFlickerFreeProperty;

        /// <summary>
        /// Found once in the static constructor and read on each title-bar drag to get the native
        /// window handle; EmptyObjectArray is the empty index list passed with that read.
        /// </summary>
        private static readonly PropertyInfo CriticalHandlePropertyInfo;

        private static readonly object[] EmptyObjectArray;

        /// <summary>
        /// Created and attached in the constructor before anything else; both static property
        /// callbacks write to it.
        /// </summary>
        private WindowChromeBehavior _behavior;

        public bool CloseOnEscape {
            get {
                return (bool)this.GetValue(DalnonexWindow.CloseOnEscapeProperty);
            }

            set {
                this.SetValue(DalnonexWindow.CloseOnEscapeProperty, value);
            }
        }

        public object Header {
            get {
                return this.GetValue(DalnonexWindow.HeaderProperty);
            }

            set {
                this.SetValue(DalnonexWindow.HeaderProperty, value);
            }
        }

        public bool ShowSystemButtons {
            get {
                return (bool)this.GetValue(DalnonexWindow.ShowSystemButtonsProperty);
            }

            set {
                this.SetValue(DalnonexWindow.ShowSystemButtonsProperty, value);
            }
        }

        public bool IgnoreTaskbarOnMaximize {
            get {
                return (bool)this.GetValue(DalnonexWindow.IgnoreTaskbarOnMaximizeProperty);
            }

            set {
                this.SetValue(DalnonexWindow.IgnoreTaskbarOnMaximizeProperty, value);
            }
        }

        public Thickness ResizeBorderThickness {
            get {
                return (Thickness)this.GetValue(DalnonexWindow.ResizeBorderThicknessProperty);
            }

            set {
                this.SetValue(DalnonexWindow.ResizeBorderThicknessProperty, value);
            }
        }

        public bool KeepBorderOnMaximize {
            get {
                return (bool)this.GetValue(DalnonexWindow.KeepBorderOnMaximizeProperty);
            }

            set {
                this.SetValue(DalnonexWindow.KeepBorderOnMaximizeProperty, value);
            }
        }

        public bool TryToBeFlickerFree {
            get {
                return (bool)this.GetValue(DalnonexWindow.TryToBeFlickerFreeProperty);
            }

            set {
                this.SetValue(DalnonexWindow.TryToBeFlickerFreeProperty, value);
            }
        }

        static DalnonexWindow() {
            DalnonexWindow.CriticalHandlePropertyInfo = typeof(Window).GetProperty("CriticalHandle", BindingFlags.NonPublic | BindingFlags.Instance);
            DalnonexWindow.EmptyObjectArray = new object[0];

            DalnonexWindow.CloseOnEscapeProperty = DependencyProperty.Register(
            "CloseOnEscape",
            typeof(bool),
            typeof(DalnonexWindow));

            DalnonexWindow.HeaderProperty = DependencyProperty.Register(
            "Header",
            typeof(object),
            typeof(DalnonexWindow));

            DalnonexWindow.ShowSystemButtonsProperty = DependencyProperty.Register(
            "ShowSystemButtons",
            typeof(bool),
            typeof(DalnonexWindow),
            new PropertyMetadata(true));

            // The defaults are copied from WindowChromeBehavior's own metadata, so the binding
            // made in InitializeWindowChromeBehavior hands the behavior the same value it would
            // have had unbound.
            DalnonexWindow.IgnoreTaskbarOnMaximizeProperty = DependencyProperty.Register(
            "IgnoreTaskbarOnMaximize",
            typeof(bool),
            typeof(DalnonexWindow),
            new PropertyMetadata(WindowChromeBehavior.IgnoreTaskbarOnMaximizeProperty.DefaultMetadata.DefaultValue));

            DalnonexWindow.ResizeBorderThicknessProperty = DependencyProperty.Register(
            "ResizeBorderThickness",
            typeof(Thickness),
            typeof(DalnonexWindow),
            new PropertyMetadata(WindowChromeBehavior.ResizeBorderThicknessProperty.DefaultMetadata.DefaultValue));

            DalnonexWindow.KeepBorderOnMaximizeProperty = DependencyProperty.Register(
            "KeepBorderOnMaximize",
            typeof(bool),
            typeof(DalnonexWindow),
            new PropertyMetadata(true));

            DalnonexWindow.TryToBeFlickerFreeProperty = DependencyProperty.Register(
            "TryToBeFlickerFree",
            typeof(bool),
            typeof(DalnonexWindow),
            new PropertyMetadata(false));

            // The default style key makes WPF look up a style keyed by this type, whose template
            // is expected to supply PART_TitleBarBorder.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DalnonexWindow), new FrameworkPropertyMetadata(typeof(DalnonexWindow)));
            Control.BorderThicknessProperty.OverrideMetadata(typeof(DalnonexWindow), new FrameworkPropertyMetadata(new Thickness(1)));
            // WindowStyle.None removes the system caption and frame, leaving them to the template
            // and the chrome behavior.
            Window.WindowStyleProperty.OverrideMetadata(typeof(DalnonexWindow), new FrameworkPropertyMetadata(WindowStyle.None));
            Window.AllowsTransparencyProperty.OverrideMetadata(typeof(DalnonexWindow), new FrameworkPropertyMetadata(false));
            Window.ResizeModeProperty.OverrideMetadata(typeof(DalnonexWindow), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnResizeModeChangedCallback)));
            Window.WindowStateProperty.OverrideMetadata(typeof(DalnonexWindow), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnWindowStateChangedCallback)));
        }

        /// <summary>
        /// Shares its logic with OnResizeModeChangedCallback. Both run only for DalnonexWindow
        /// instances.
        /// </summary>
        private static void OnWindowStateChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var window = d as DalnonexWindow;

            if (window != null) {
                // For example, ResizeMode.CanMinimize gives EnableMinimize true and
                // EnableMaxRestore false, while NoResize turns both off.
                window._behavior.EnableMinimize = window.CanMinimizeWindow();
                window._behavior.EnableMaxRestore = window.CanResizeWindow();
            }

            // Runs even when d is not a DalnonexWindow, so command sources re-ask CanExecute and
            // maximize/restore buttons follow the new state.
            CommandManager.InvalidateRequerySuggested();
        }

        private static void OnResizeModeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var window = d as DalnonexWindow;

            if (window != null) {
                window._behavior.EnableMinimize = window.CanMinimizeWindow();
                window._behavior.EnableMaxRestore = window.CanResizeWindow();
            }

            CommandManager.InvalidateRequerySuggested();
        }

        public DalnonexWindow() {
            // Must run first: the ResizeMode and WindowState callbacks dereference _behavior, so
            // it has to exist before either property can change.
            InitializeWindowChromeBehavior();

            // Close has no CanExecute handler, so CommandBinding reports it as always executable.
            this.CommandBindings.Add(new CommandBinding(
            SystemCommands.CloseWindowCommand,
            (s, e) => SystemCommands.CloseWindow(this)));

            // Maximize is allowed only from WindowState.Normal with a resizable ResizeMode, and
            // restore only from Maximized; a minimized window can use neither command.
            this.CommandBindings.Add(new CommandBinding(
            SystemCommands.MaximizeWindowCommand,
            (sender, args) => SystemCommands.MaximizeWindow(this),
            (s, e) => e.CanExecute = this.CanMaximizeWindow()));

            this.CommandBindings.Add(new CommandBinding(
            SystemCommands.RestoreWindowCommand,
            (sender, args) => SystemCommands.RestoreWindow(this),
            (s, e) => e.CanExecute = this.CanRestoreWindow()));

            this.CommandBindings.Add(new CommandBinding(
            SystemCommands.MinimizeWindowCommand,
            (sender, args) => SystemCommands.MinimizeWindow(this),
            (s, e) => e.CanExecute = this.CanMinimizeWindow()));

            // The window is kept off the taskbar; code that wants a taskbar entry has to set
            // ShowInTaskbar back after construction.
            this.ShowInTaskbar = false;
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            // Without a Border named PART_TitleBarBorder in the template the method returns early,
            // and the window gets no drag, double-click or system-menu handling.
            var titleBar = this.GetTemplateChild("PART_TitleBarBorder") as Border;
            if (titleBar == null)
                return;

            // Releasing the right button opens the native system menu at the mouse position
            // carried in args.
            titleBar.MouseRightButtonUp += (sender, args) => ControlzEx.Windows.Shell.SystemCommands.ShowSystemMenu(this, args);
            titleBar.MouseLeftButtonDown += (sender, args) => {
                // A single press hands the drag to Windows. Releasing WPF's mouse capture and
                // sending WM_NCLBUTTONDOWN with HTCAPTION makes the system treat the press as one
                // on a caption and run its own move loop. VerifyAccess throws if the handler runs
                // off the window's thread.
                if (args.ClickCount == 1) {
                    args.Handled = true;

                    this.VerifyAccess();
                    UnsafeNativeMethods.ReleaseCapture();
                    var windowHandle = (IntPtr)CriticalHandlePropertyInfo.GetValue(this, EmptyObjectArray);
                    // The mouse position relative to the window is converted to screen coordinates
                    // and truncated to whole numbers for the message.
                    var position = this.PointToScreen(Mouse.GetPosition(this));
                    var x = (int)position.X;
                    var y = (int)position.Y;
                    // The lParam packs screen coordinates as y in the high word and x in the low
                    // word, x masked so a negative one keeps out of y. For example, x=300 and y=200
                    // give 0x00C8012C.
                    NativeMethods.SendMessage(windowHandle, WM.NCLBUTTONDOWN, (IntPtr)HT.CAPTION, new IntPtr((y << 16) | (x & 0xFFFF)));
                }
                else if (args.ClickCount == 2 && this.ResizeMode != ResizeMode.NoResize) {
                    // The double-click is marked handled even if neither branch below applies, as
                    // with ResizeMode.CanMinimize, where the window stays as it is.
                    args.Handled = true;

                    // Toggles the window: a Normal window maximizes and a Maximized one restores,
                    // using the same checks as the command bindings.
                    if (this.CanMaximizeWindow()) {
                        SystemCommands.MaximizeWindow(this);
                    }
                    else if (this.CanRestoreWindow()) {
                        SystemCommands.RestoreWindow(this);
                    }
                }
            };
        }

        protected override void OnKeyDown(KeyEventArgs e) {
            // e.Handled is never set here, so the key still reaches base.OnKeyDown and routes on.
            switch (e.Key) {
                case Key.Escape:
                    if (this.CloseOnEscape) {
                        this.Close();
                    }

                    break;
                // Modifiers must equal Control exactly, so Ctrl+Shift+F does not match. Focus goes
                // to the SearchTextBox returned by FindVisualChild, and if it returns null nothing
                // happens.
                case Key.F when Keyboard.Modifiers == ModifierKeys.Control:
                    this.FindVisualChild<SearchTextBox>()?.Focus();
                    break;
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Minimize is allowed in every ResizeMode except NoResize.
        /// </summary>
        private bool CanMinimizeWindow() {
            return this.ResizeMode != ResizeMode.NoResize;
        }

        private bool CanResizeWindow() {
            return this.ResizeMode == ResizeMode.CanResize || this.ResizeMode == ResizeMode.CanResizeWithGrip;
        }

        private bool CanMaximizeWindow() {
            return this.WindowState == WindowState.Normal && this.CanResizeWindow();
        }

        private bool CanRestoreWindow() {
            return this.WindowState == WindowState.Maximized && this.CanResizeWindow();
        }

        private void InitializeWindowChromeBehavior() {
            this._behavior = new WindowChromeBehavior();

            // Each binding uses the window as its source, so setting one of these four properties
            // on the window changes the same-named property on the behavior.
            var resizeBorderThicknessBinding = new Binding {
                Path = new PropertyPath(DalnonexWindow.ResizeBorderThicknessProperty),
                Source = this
            };
            BindingOperations.SetBinding(this._behavior, WindowChromeBehavior.ResizeBorderThicknessProperty, resizeBorderThicknessBinding);

            var ignoreTaskbarOnMaximizeBinding = new Binding {
                Path = new PropertyPath(DalnonexWindow.IgnoreTaskbarOnMaximizeProperty),
                Source = this
            };
            BindingOperations.SetBinding(this._behavior, WindowChromeBehavior.IgnoreTaskbarOnMaximizeProperty, ignoreTaskbarOnMaximizeBinding);

            var keepBorderOnMaximizeBinding = new Binding {
                Path = new PropertyPath(DalnonexWindow.KeepBorderOnMaximizeProperty),
                Source = this
            };
            BindingOperations.SetBinding(this._behavior, WindowChromeBehavior.KeepBorderOnMaximizeProperty, keepBorderOnMaximizeBinding);

            var tryToBeFlickerFreeBinding = new Binding {
                Path = new PropertyPath(DalnonexWindow.TryToBeFlickerFreeProperty),
                Source = this
            };
            BindingOperations.SetBinding(this._behavior, WindowChromeBehavior.TryToBeFlickerFreeProperty, tryToBeFlickerFreeBinding);

            // Adding the behavior to the Interaction behaviors collection attaches it to this
            // window; the bindings above are already in place when that happens.
            Interaction.GetBehaviors(this).Add(this._behavior);
        }
    }

}
