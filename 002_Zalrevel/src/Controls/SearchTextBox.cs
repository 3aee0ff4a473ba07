/*
 * Extends TextBox with a debounced Search routed event and optional expansion. When the text
 * becomes empty, a change raises Search at once. Any other text change restarts a one-shot
 * DispatcherTimer whose tick raises Search, so a run of quick edits produces one event after the
 * pause set by SearchEventTimeDelay. Focus and text changes recompute the read-only IsExpanded and
 * HasText flags. Template buttons named PART_ExpandButton and PART_ClearButton focus the box or
 * empty its text, and emptying the text goes through the same change path. Escape clears the text
 * first and moves focus away on a second press.
 */
namespace Zalrevel.Controls {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// A text box control that can be expanded when it's gaining focus.
    /// </summary>
    public class SearchTextBox : TextBox {
        #region Dependency properties

        public static readonly DependencyProperty MinExpandableWidthProperty = DependencyProperty.Register(nameof(MinExpandableWidth), typeof(double), typeof(SearchTextBox));

        public static readonly DependencyProperty IsExpandableProperty = DependencyProperty.Register(nameof(IsExpandable), typeof(bool), typeof(SearchTextBox));

        public static readonly DependencyPropertyKey IsExpandedPropertyKey = DependencyProperty.RegisterReadOnly(nameof(IsExpanded), typeof(bool), typeof(SearchTextBox), new());
        public static DependencyProperty IsExpandedProperty = IsExpandedPropertyKey.DependencyProperty;

        public static readonly DependencyProperty ExpandButtonStyleProperty = DependencyProperty.Register(nameof(ExpandButtonStyle), typeof(Style), typeof(SearchTextBox));

        public static readonly DependencyProperty SearchButtonStyleProperty = DependencyProperty.Register(nameof(SearchButtonStyle), typeof(Style), typeof(SearchTextBox));

        public static readonly DependencyProperty ClearButtonStyleProperty = DependencyProperty.Register(nameof(ClearButtonStyle), typeof(Style), typeof(SearchTextBox));

        /// <summary>
        /// The key is private, so HasText can only be written inside this class, from
        /// OnTextChanged.
        /// </summary>
        private static readonly DependencyPropertyKey HasTextPropertyKey = DependencyProperty.RegisterReadOnly(nameof(HasText), typeof(bool), typeof(SearchTextBox), new());
        public static DependencyProperty HasTextProperty = HasTextPropertyKey.DependencyProperty;

        /// <summary>
        /// Defaults to 200 ms; each change goes to OnSearchEventTimeDelayChanged, which updates the
        /// existing timer.
        /// </summary>
        public static DependencyProperty SearchEventTimeDelayProperty = DependencyProperty.Register(nameof(SearchEventTimeDelay), typeof(Duration), typeof(SearchTextBox), new FrameworkPropertyMetadata(new Duration(new TimeSpan(0, 0, 0, 0, 200)), OnSearchEventTimeDelayChanged));

        #endregion Dependency properties

        #region Routed events

        /// <summary>
        /// Bubbles, so a handler on any ancestor can observe searches from this box.
        /// </summary>
        public static readonly RoutedEvent SearchEvent = EventManager.RegisterRoutedEvent(nameof(Search), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SearchTextBox));

        public event RoutedEventHandler Search {
            add {
                this.AddHandler(SearchEvent, value);
            }

            remove {
                this.RemoveHandler(SearchEvent, value);
            }
        }

        #endregion Routed events

        #region Properties

        private readonly DispatcherTimer _searchEventDelayTimer;

        public bool HasText {
            get {
                return (bool)this.GetValue(HasTextProperty);
            }

            private set {
                this.SetValue(HasTextPropertyKey, value);
            }
        }

        public Duration SearchEventTimeDelay {
            get {
                return (Duration)this.GetValue(SearchEventTimeDelayProperty);
            }

            set {
                this.SetValue(SearchEventTimeDelayProperty, value);
            }
        }

        public bool IsExpandable {
            get {
                return (bool)this.GetValue(IsExpandableProperty);
            }

            set {
                this.SetValue(IsExpandableProperty, value);
            }
        }

        public double MinExpandableWidth {
            get {
                return (double)this.GetValue(MinExpandableWidthProperty);
            }

            set {
                this.SetValue(MinExpandableWidthProperty, value);
            }
        }

        public bool IsExpanded {
            get {
                return (bool)this.GetValue(IsExpandedProperty);
            }

            private set {
                this.SetValue(IsExpandedPropertyKey, value);
            }
        }

        public Style ExpandButtonStyle {
            get {
                return (Style)this.GetValue(ExpandButtonStyleProperty);
            }

            set {
                this.SetValue(ExpandButtonStyleProperty, value);
            }
        }

        public Style SearchButtonStyle {
            get {
                return (Style)this.GetValue(SearchButtonStyleProperty);
            }

            set {
                this.SetValue(SearchButtonStyleProperty, value);
            }
        }

        public Style ClearButtonStyle {
            get {
                return (Style)this.GetValue(ClearButtonStyleProperty);
            }

            set {
                this.SetValue(ClearButtonStyleProperty, value);
            }
        }

        #endregion Properties

        static SearchTextBox() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchTextBox), new FrameworkPropertyMetadata(typeof(SearchTextBox)));
        }

        public SearchTextBox() {
            // The interval is read from the current property value, which is the 200 ms default
            // here; values set later, for example from XAML, arrive through the change callback.
            this._searchEventDelayTimer = new DispatcherTimer {
                Interval = this.SearchEventTimeDelay.TimeSpan
            };
            this._searchEventDelayTimer.Tick += this.OnSearchEventDelayTimerTick;
        }

        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            // All three parts must be ButtonBase instances. If any one is missing, none of the
            // click handlers is attached, even for parts that were found.
            if (this.GetTemplateChild("PART_ExpandButton") is not ButtonBase expandButton)
                return;

            if (this.GetTemplateChild("PART_SearchButton") is not ButtonBase)
                return;

            if (this.GetTemplateChild("PART_ClearButton") is not ButtonBase clearButton)
                return;

            expandButton.Click += (sender, args) => {
                // Focusing is enough to expand the box, because OnGotFocus recomputes IsExpanded.
                this.Focus();
            };
            clearButton.Click += (sender, args) => {
                // Emptying the text goes through OnTextChanged, which raises Search immediately.
                if (this.HasText) {
                    this.Text = string.Empty;
                }
            };
        }

        protected override void OnGotFocus(RoutedEventArgs e) {
            base.OnGotFocus(e);

            this.CalculateExpansion();
        }

        protected override void OnLostFocus(RoutedEventArgs e) {
            base.OnLostFocus(e);

            this.CalculateExpansion();
        }

        protected override void OnTextChanged(TextChangedEventArgs e) {
            base.OnTextChanged(e);

            this.HasText = this.Text.Length != 0;
            this.CalculateExpansion();

            // Clearing the text raises Search immediately without the delay, so results reset at
            // once; a search still pending is dropped.
            if (!this.HasText) {
                this._searchEventDelayTimer.Stop();
                this.RaiseEvent(new RoutedEventArgs(SearchEvent));
                return;
            }

            // Stop then Start restarts the countdown. With the 200 ms default, typing a, b and c
            // 100 ms apart raises Search once, 200 ms after c.
            this._searchEventDelayTimer.Stop();
            this._searchEventDelayTimer.Start();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e) {
            // Handled in the preview phase, before TextBox processes the key. With text present,
            // the first Escape only clears it. Once the box is empty and expanded, the next Escape
            // moves focus to the previous element, and OnLostFocus then collapses the box.
            // Otherwise the key is left unhandled.
            if (e.Key == Key.Escape) {
                if (!string.IsNullOrEmpty(this.Text)) {
                    this.Text = string.Empty;
                    e.Handled = true;
                }
                else if (this.IsExpanded == true) {
                    this.MoveFocus(new(FocusNavigationDirection.Previous));
                    e.Handled = true;
                }
            }

            base.OnPreviewKeyDown(e);
        }

        private void CalculateExpansion() {
            // When the box is not expandable, IsExpanded is left untouched; it keeps its default
            // of false unless it was set while the box was expandable.
            if (!this.IsExpandable)
                return;

            // For example, leaving the box with text still in it keeps it expanded; it collapses
            // only when it is both empty and unfocused.
            this.IsExpanded = this.HasText || this.IsFocused;
        }

        private static void OnSearchEventTimeDelayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d is not SearchTextBox searchTextBox)
                return;

            // Stopping drops any pending search without raising it; the next text change starts
            // the timer with the new interval.
            searchTextBox._searchEventDelayTimer.Interval = ((Duration)e.NewValue).TimeSpan;
            searchTextBox._searchEventDelayTimer.Stop();
        }

        private void OnSearchEventDelayTimerTick(object o, EventArgs e) {
            // The timer is stopped on its first tick, so each pause in typing raises Search once.
            this._searchEventDelayTimer.Stop();
            this.RaiseEvent(new RoutedEventArgs(SearchEvent));
        }
    }
}
