/*
 * A TextBox that raises two bubbling routed events. Search is debounced by a DispatcherTimer that
 * every text change restarts. Submit is raised by Enter or by the template's submit button, but
 * only while the text is non-empty. Each text change also refreshes the read-only HasText flag,
 * which gates Submit and is exposed for templates to bind. Escape clears the text, which goes
 * through the same text-change path and so schedules a Search after the delay.
 */
namespace Zalrevel.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;

    public class SubmitTextBox : TextBox
    {
        /// <summary>
        /// Created once per instance in the constructor. Its Interval follows SearchEventTimeDelay
        /// through the property's change callback.
        /// </summary>
        private readonly DispatcherTimer _searchEventDelayTimer;

        /// <summary>
        /// Defaults to 500 ms. Duration.TimeSpan throws for Automatic or Forever, so the value must
        /// hold a concrete time span.
        /// </summary>
        public static readonly DependencyProperty SearchEventTimeDelayProperty =
            DependencyProperty.Register(nameof(SearchEventTimeDelay), typeof(Duration), typeof(SubmitTextBox),
                new FrameworkPropertyMetadata(new Duration(new TimeSpan(0, 0, 0, 0, 500)), OnSearchEventTimeDelayChanged));

        public static readonly DependencyProperty SubmitButtonStyleProperty =
            DependencyProperty.Register(nameof(SubmitButtonStyle), typeof(Style), typeof(SubmitTextBox));

        private static readonly DependencyPropertyKey HasTextPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(HasText), typeof(bool), typeof(SubmitTextBox), new PropertyMetadata());

        public static readonly DependencyProperty HasTextProperty = HasTextPropertyKey.DependencyProperty;

        public static readonly RoutedEvent SearchEvent =
            EventManager.RegisterRoutedEvent(nameof(Search), RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                typeof(SubmitTextBox));

        public static readonly RoutedEvent SubmitEvent =
            EventManager.RegisterRoutedEvent(nameof(Submit), RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                typeof(SubmitTextBox));

        public event RoutedEventHandler Search
        {
            add => AddHandler(SearchEvent, value);
            remove => RemoveHandler(SearchEvent, value);
        }

        public event RoutedEventHandler Submit
        {
            add => AddHandler(SubmitEvent, value);
            remove => RemoveHandler(SubmitEvent, value);
        }

        static SubmitTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SubmitTextBox),
                new FrameworkPropertyMetadata(typeof(SubmitTextBox)));
        }

        public SubmitTextBox()
        {
            // Reads the delay once at construction. Later changes reach the timer through
            // OnSearchEventTimeDelayChanged.
            _searchEventDelayTimer = new DispatcherTimer { Interval = SearchEventTimeDelay.TimeSpan };
            _searchEventDelayTimer.Tick += OnSeachEventDelayTimerTick;
        }

        public Style SubmitButtonStyle
        {
            get => (Style)GetValue(SubmitButtonStyleProperty);
            set => SetValue(SubmitButtonStyleProperty, value);
        }

        public bool HasText
        {
            get => (bool)GetValue(HasTextProperty);
            private set => SetValue(HasTextPropertyKey, value);
        }

        public Duration SearchEventTimeDelay
        {
            get => (Duration)GetValue(SearchEventTimeDelayProperty);
            set => SetValue(SearchEventTimeDelayProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_SubmitButton") is ButtonBase button)
            {
                // Subscribed on each template application to whichever button the new template
                // supplies. A click with empty text does nothing.
                button.Click += (sender, args) =>
                {
                    if (HasText)
                    {
                        RaiseSubmitEvent();
                    }
                };
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            HasText = Text.Length != 0;
            // Stop then Start restarts the countdown, so Search fires once after typing pauses.
            // For example, with a 500 ms delay, keys pressed 200 ms apart give one Search 500 ms
            // after the last key.
            _searchEventDelayTimer.Stop();
            _searchEventDelayTimer.Start();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Returns without calling the base handler, so Escape gets no default TextBox
            // handling. If the text was not already empty, clearing it still raises Search after
            // the delay.
            if (e.Key == Key.Escape)
            {
                Text = string.Empty;
                return;
            }
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                // With empty text, Enter falls through to the base TextBox handling instead of
                // submitting.
                if (HasText)
                {
                    RaiseSubmitEvent();
                    return;
                }
            }
            base.OnKeyDown(e);
        }

        private static void OnSearchEventTimeDelayChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is SubmitTextBox s)
            {
                s._searchEventDelayTimer.Interval = ((Duration)e.NewValue).TimeSpan;
                // Stopping here cancels any Search still pending from earlier typing. The next
                // text change starts the countdown with the new interval.
                s._searchEventDelayTimer.Stop();
            }
        }

        private void OnSeachEventDelayTimerTick(object o, EventArgs e)
        {
            // Stopped before raising, so each pause yields exactly one Search rather than one per
            // interval.
            _searchEventDelayTimer.Stop();
            RaiseSearchEvent();
        }

        private void RaiseSearchEvent()
        {
            var newEventArgs = new RoutedEventArgs(SearchEvent);
            RaiseEvent(newEventArgs);
        }

        private void RaiseSubmitEvent()
        {
            var newEventArgs = new RoutedEventArgs(SubmitEvent);
            RaiseEvent(newEventArgs);
        }
    }
}
