// Stand-in for ControlzEx's window chrome behavior, written from what DalnonexWindow binds and sets:
// it puts WPF's WindowChrome on the window and keeps the minimize and maximize boxes in step.
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Shell;
using ControlzEx.Standard;
using Microsoft.Xaml.Behaviors;

namespace ControlzEx.Behaviors
{
    public class WindowChromeBehavior : Behavior<Window>
    {
        public static readonly DependencyProperty ResizeBorderThicknessProperty = DependencyProperty.Register(
            nameof(ResizeBorderThickness), typeof(Thickness), typeof(WindowChromeBehavior),
            new PropertyMetadata(new Thickness(6), (d, e) => ((WindowChromeBehavior)d).UpdateChrome()));

        public static readonly DependencyProperty IgnoreTaskbarOnMaximizeProperty = DependencyProperty.Register(
            nameof(IgnoreTaskbarOnMaximize), typeof(bool), typeof(WindowChromeBehavior),
            new PropertyMetadata(false, (d, e) => ((WindowChromeBehavior)d).UpdateMaximizedBounds()));

        public static readonly DependencyProperty KeepBorderOnMaximizeProperty = DependencyProperty.Register(
            nameof(KeepBorderOnMaximize), typeof(bool), typeof(WindowChromeBehavior),
            new PropertyMetadata(true, (d, e) => ((WindowChromeBehavior)d).UpdateMaximizedBounds()));

        // Bound by DalnonexWindow; WPF's WindowChrome has no such switch, so it changes nothing here.
        public static readonly DependencyProperty TryToBeFlickerFreeProperty = DependencyProperty.Register(
            "TryToBeFlickerFree", typeof(bool), typeof(WindowChromeBehavior), new PropertyMetadata(false));

        private bool enableMinimize = true;
        private bool enableMaxRestore = true;

        public Thickness ResizeBorderThickness
        {
            get => (Thickness)GetValue(ResizeBorderThicknessProperty);
            set => SetValue(ResizeBorderThicknessProperty, value);
        }

        public bool IgnoreTaskbarOnMaximize
        {
            get => (bool)GetValue(IgnoreTaskbarOnMaximizeProperty);
            set => SetValue(IgnoreTaskbarOnMaximizeProperty, value);
        }

        public bool KeepBorderOnMaximize
        {
            get => (bool)GetValue(KeepBorderOnMaximizeProperty);
            set => SetValue(KeepBorderOnMaximizeProperty, value);
        }

        /// <summary>
        /// EnableMinimize and EnableMaxRestore are plain CLR properties in this stub, so bindings
        /// and styles cannot target them, unlike ControlzEx, where both are dependency properties.
        /// </summary>
        public bool EnableMinimize
        {
            get => enableMinimize;
            set { enableMinimize = value; UpdateSystemButtons(); }
        }

        public bool EnableMaxRestore
        {
            get => enableMaxRestore;
            set { enableMaxRestore = value; UpdateSystemButtons(); }
        }

        protected override void OnAttached()
        {
            UpdateChrome();
            AssociatedObject.SourceInitialized += OnSourceInitialized;
            AssociatedObject.StateChanged += OnStateChanged;
        }

        private void OnSourceInitialized(object sender, EventArgs e)
        {
            UpdateSystemButtons();
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            UpdateMaximizedBounds();
        }

        private void UpdateChrome()
        {
            if (AssociatedObject == null)
                return;
            WindowChrome.SetWindowChrome(AssociatedObject, new WindowChrome
            {
                CaptionHeight = 0,
                GlassFrameThickness = new Thickness(0),
                CornerRadius = new CornerRadius(0),
                UseAeroCaptionButtons = false,
                ResizeBorderThickness = ResizeBorderThickness
            });
        }

        /// <summary>
        /// A borderless window maximizes over the taskbar and past the screen edge; the padding keeps
        /// it inside the work area unless the taskbar is to be ignored.
        /// </summary>
        private void UpdateMaximizedBounds()
        {
            var window = AssociatedObject;
            if (window == null)
                return;
            if (window.WindowState != WindowState.Maximized)
            {
                window.ClearValue(FrameworkElement.MaxHeightProperty);
                window.ClearValue(System.Windows.Controls.Control.PaddingProperty);
                return;
            }

            var frame = SystemParameters.WindowResizeBorderThickness;
            window.Padding = KeepBorderOnMaximize ? frame : new Thickness(0);
            if (!IgnoreTaskbarOnMaximize)
                window.MaxHeight = SystemParameters.WorkArea.Height + frame.Top + frame.Bottom;
        }

        private void UpdateSystemButtons()
        {
            if (AssociatedObject == null)
                return;
            var handle = new WindowInteropHelper(AssociatedObject).Handle;
            if (handle == IntPtr.Zero)
                return;
            var style = NativeMethods.GetWindowLong(handle, NativeMethods.GWL_STYLE);
            style = enableMinimize ? style | NativeMethods.WS_MINIMIZEBOX : style & ~NativeMethods.WS_MINIMIZEBOX;
            style = enableMaxRestore ? style | NativeMethods.WS_MAXIMIZEBOX : style & ~NativeMethods.WS_MAXIMIZEBOX;
            NativeMethods.SetWindowLong(handle, NativeMethods.GWL_STYLE, style);
        }
    }
}
