/*
 * Resizes and centers WPF windows against the working area of the monitor that holds them. Both
 * methods read that area in device pixels through WinForms and divide it by the window's DPI
 * scale, falling back to 1.0 without a presentation source, so every comparison is in
 * device-independent units. SetCurrentValue leaves any bindings on the properties in place.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using WinForms = System.Windows.Forms;

namespace Dorrimex.Framework.Extensions
{
    public static class WindowExtensions
    {
        #region Public Methods

        public static bool TryChangeWindowWidthFor(this Window wnd, double width)
        {
            if (wnd == null)
            {
                throw new ArgumentNullException(nameof(wnd));
            }

            var screen = WinForms.Screen.FromHandle(new WindowInteropHelper(wnd).Handle);
            var dpi = PresentationSource.FromVisual(wnd)?.CompositionTarget?.TransformToDevice.M11 ?? 1.0;
            var rectLeftDip = screen.WorkingArea.Left / dpi;
            var rectWidthDip = screen.WorkingArea.Width / dpi;

            // The width argument is a delta added to Width. At scale 1.5, a working area at 1920
            // px that is 2880 px wide becomes 1280 and 1920 DIP. A window at Left 1400 with Width
            // 800 grown by 300 reaches 1100 + 120 = 1220, which fits.
            var actualWidth = wnd.Width + width;
            var leftOnScreen = wnd.Left - rectLeftDip;

            // Only the right edge is checked; if it would be crossed, the window is left unchanged
            // and false is returned.
            if (actualWidth + leftOnScreen > rectWidthDip)
            {
                return false;
            }

            wnd.SetCurrentValue(Window.WidthProperty, actualWidth);

            return true;
        }

        public static void CenterWindowOnScreen(this Window wnd, bool horizontallyOnly = false, bool animateLeft = false)
        {
            if (wnd == null)
            {
                throw new ArgumentNullException(nameof(wnd));
            }

            var screen = WinForms.Screen.FromHandle(new WindowInteropHelper(wnd).Handle);

            var dpi = PresentationSource.FromVisual(wnd)?.CompositionTarget?.TransformToDevice.M11 ?? 1.0;
            var rectLeftDip = screen.WorkingArea.Left / dpi;
            var rectTopDip = screen.WorkingArea.Top / dpi;
            var rectWidthDip = screen.WorkingArea.Width / dpi;
            var rectHeightDip = screen.WorkingArea.Height / dpi;

            // Uses the rendered ActualWidth and ActualHeight, so the window must already be laid
            // out to be centered.
            var left = rectLeftDip + (rectWidthDip - wnd.ActualWidth) / 2;
            var top = rectTopDip + (rectHeightDip - wnd.ActualHeight) / 2;

            if (!horizontallyOnly)
            {
                wnd.SetCurrentValue(Window.TopProperty, top);
            }

            if (!animateLeft)
            {
                wnd.SetCurrentValue(Window.LeftProperty, left);
                return;
            }

            // FillBehavior.Stop drops the animated value when it ends, so Left's base value is set
            // to the end value on completion.
            var da = new DoubleAnimation
            {
                To = left,
                BeginTime = TimeSpan.FromMilliseconds(100),
                Duration = new Duration(TimeSpan.FromMilliseconds(100)),
                FillBehavior = FillBehavior.Stop,
            };

            // The handler is attached before Freeze because a frozen timeline cannot be changed.
            // The animation waits 100 ms and then moves Left from its current value over 100 ms.
            da.Completed += (sender, args) => wnd.SetCurrentValue(Window.LeftProperty, left);

            da.Freeze();

            wnd.BeginAnimation(Window.LeftProperty, da);
        }

        #endregion Public Methods
    }
}
