/*
 * Keeps a scroll bar's IsExpanded flag in step with the mouse, so that a style can draw the bar
 * wide or thin. The flag turns on while the mouse hovers and turns off some time after the mouse
 * leaves. Mouse enter and leave only start a 100 ms DispatcherTimer, and every decision is made on
 * its ticks, which stop the timer once the flag matches the hover state.
 */
namespace Zalrevel.Controls {
    using System;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;

    public class ScrollBarEx : ScrollBar {
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// Counts ticks while the mouse is away and the bar is still expanded; it is reset on
        /// expand and on each leave.
        /// </summary>
        private int _counter;

        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(ScrollBarEx), new PropertyMetadata(default(bool)));

        public ScrollBarEx()
            : base() {
            _timer = new DispatcherTimer {
                Interval = TimeSpan.FromMilliseconds(100)
            };
            // Expansion waits for the next tick, so it follows mouse entry by up to about 100 ms.
            _timer.Tick += (_, _) => {
                if (IsMouseOver && IsExpanded) {
                    _timer.Stop();
                    return;
                }

                if (!IsMouseOver && !IsExpanded) {
                    _timer.Stop();
                    return;
                }

                if (IsMouseOver && !IsExpanded) {
                    IsExpanded = true;
                    _counter = 0;
                    return;
                }

                if (!IsMouseOver && IsExpanded) {
                    // Trace after a leave: ticks one to fifteen raise _counter from 0 to 15, and
                    // the sixteenth tick collapses the bar, about 1.6 s later. The next tick then
                    // finds both flags false and stops the timer.
                    if (_counter == 15) {
                        IsExpanded = false;
                        return;
                    }

                    _counter++;
                    return;
                }
            };
        }

        static ScrollBarEx() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollBarEx), new FrameworkPropertyMetadata(typeof(ScrollBarEx)));
        }

        public bool IsExpanded {
            get {
                return (bool)GetValue(IsExpandedProperty);
            }
            set {
                SetValue(IsExpandedProperty, value);
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e) {
            base.OnMouseEnter(e);
            // A timer that is already running keeps its current tick schedule instead of being
            // restarted.
            if (_timer.IsEnabled)
                return;
            _timer.Start();
        }

        protected override void OnMouseLeave(MouseEventArgs e) {
            base.OnMouseLeave(e);
            // Each leave waits the full delay again, whatever a previous leave counted.
            _counter = 0;
            if (_timer.IsEnabled)
                return;
            _timer.Start();
        }
    }
}
