/*
 * Shows a string through a TextBlock named PART_TEXT in the control's template. When IsHighlight
 * is on, it paints each occurrence of SearchText with separate highlight brushes. Every property
 * registered with UpdateControlCallBack invalidates the visual, and OnRender rebuilds the
 * TextBlock's content each time. It shows plain Text when highlighting is off or Text is empty;
 * otherwise it builds a sequence of Runs that alternate between unmatched text and matches.
 * Matching is ordinal, and it is made case-insensitive by upper-casing both strings when
 * IsMatchCase is false.
 */
namespace Zalrevel.Controls {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;

    public class SearchableTextControl : Control {
        public static readonly DependencyProperty TextDecorationsProperty = Inline.TextDecorationsProperty.AddOwner(typeof(SearchableTextControl));

        /// <summary>
        /// Each of these properties shares UpdateControlCallBack, so any change triggers a new
        /// OnRender pass that rebuilds the inlines.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(SearchableTextControl), new UIPropertyMetadata(string.Empty, UpdateControlCallBack));

        public static readonly DependencyProperty HighlightBackgroundProperty = DependencyProperty.Register("HighlightBackground", typeof(Brush), typeof(SearchableTextControl), new UIPropertyMetadata(Brushes.Yellow, UpdateControlCallBack));

        public static readonly DependencyProperty HighlightForegroundProperty = DependencyProperty.Register("HighlightForeground", typeof(Brush), typeof(SearchableTextControl), new UIPropertyMetadata(Brushes.Black, UpdateControlCallBack));

        /// <summary>
        /// IsMatchCase defaults to true and IsHighlight to false, so without any settings the text
        /// is shown unhighlighted.
        /// </summary>
        public static readonly DependencyProperty IsMatchCaseProperty = DependencyProperty.Register("IsMatchCase", typeof(bool), typeof(SearchableTextControl), new UIPropertyMetadata(true, UpdateControlCallBack));

        public static readonly DependencyProperty IsHighlightProperty = DependencyProperty.Register("IsHighlight", typeof(bool), typeof(SearchableTextControl), new UIPropertyMetadata(false, UpdateControlCallBack));

        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register("SearchText", typeof(string), typeof(SearchableTextControl), new UIPropertyMetadata(string.Empty, UpdateControlCallBack));

        public TextDecorationCollection TextDecorations {
            get {
                return (TextDecorationCollection)this.GetValue(TextBlock.TextDecorationsProperty);
            }

            set {
                this.SetValue(TextBlock.TextDecorationsProperty, value);
            }
        }

        public string Text {
            get {
                return (string)this.GetValue(TextProperty);
            }

            set {
                this.SetValue(TextProperty, value);
            }
        }

        public Brush HighlightBackground {
            get {
                return (Brush)this.GetValue(HighlightBackgroundProperty);
            }

            set {
                this.SetValue(HighlightBackgroundProperty, value);
            }
        }

        public Brush HighlightForeground {
            get {
                return (Brush)this.GetValue(HighlightForegroundProperty);
            }

            set {
                this.SetValue(HighlightForegroundProperty, value);
            }
        }

        public bool IsMatchCase {
            get {
                return (bool)this.GetValue(IsMatchCaseProperty);
            }

            set {
                this.SetValue(IsMatchCaseProperty, value);
            }
        }

        public bool IsHighlight {
            get {
                return (bool)this.GetValue(IsHighlightProperty);
            }

            set {
                this.SetValue(IsHighlightProperty, value);
            }
        }

        public string SearchText {
            get {
                return (string)this.GetValue(SearchTextProperty);
            }

            set {
                this.SetValue(SearchTextProperty, value);
            }
        }

        private static void UpdateControlCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var control = (SearchableTextControl)d;
            control.InvalidateVisual();
        }

        static SearchableTextControl() {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchableTextControl), new FrameworkPropertyMetadata(typeof(SearchableTextControl)));
        }

        protected override void OnRender(DrawingContext drawingContext) {
            // The template must provide a TextBlock named PART_TEXT; the result is used without a
            // null check.
            var textBlock = (TextBlock)this.Template.FindName("PART_TEXT", this);

            // If there is no text then clear the inner text block and draw the outer text..
            if (string.IsNullOrEmpty(this.Text)) {
                // Assigning Text replaces any Runs that a previous highlighted pass left in the
                // TextBlock.
                textBlock.Text = string.Empty;
                base.OnRender(drawingContext);
                return;
            }

            // If the text isn't currently highlighted just draw the text and exit.
            if (!this.IsHighlight) {
                textBlock.Text = this.Text;
                base.OnRender(drawingContext);
                return;
            }

            // Clear current TextBlock text spans and start building text spans.
            textBlock.Inlines.Clear();

            // Just bulk up searchText with empty if it's null (fail safe)
            // (SetCurrentValue keeps any binding on the properties)
            this.SetCurrentValue(SearchTextProperty, this.SearchText ?? string.Empty);
            this.SetCurrentValue(TextProperty, this.Text ?? string.Empty);

            // The upper-cased copies are used only to find positions; the Runs are cut from
            // remainingText, so the original casing is what gets displayed.
            var searchFor = this.IsMatchCase ? this.SearchText : this.SearchText.ToUpper();
            var evaluateAgainst = this.IsMatchCase ? this.Text : this.Text.ToUpper();
            var remainingText = this.Text;

            // Trace with Text "Hello world", SearchText "o" and case matching on. Index 4 gives
            // plain "Hell" and highlighted "o", leaving " world". Index 2 then gives " w" and "o",
            // leaving "rld", which no longer contains "o" and becomes the last plain Run. An empty
            // SearchText skips the loop, so the whole text becomes one plain Run.
            while (!string.IsNullOrEmpty(searchFor) && evaluateAgainst.IndexOf(searchFor, System.StringComparison.Ordinal) >= 0) {
                // Add the text before the search
                var charactersTillFound = evaluateAgainst.IndexOf(searchFor, System.StringComparison.Ordinal);
                // A match at index 0 yields an empty prefix, for which GenerateRun returns null,
                // so nothing is added.
                var uRun = this.GenerateRun(remainingText.Substring(0, charactersTillFound), false);
                if (uRun != null) {
                    textBlock.Inlines.Add(uRun);
                }

                // Add the search text
                uRun = this.GenerateRun(remainingText.Substring(charactersTillFound, searchFor.Length), true);
                if (uRun != null) {
                    textBlock.Inlines.Add(uRun);
                }

                // Update variables
                evaluateAgainst = evaluateAgainst.Substring(charactersTillFound + searchFor.Length);
                remainingText = remainingText.Substring(charactersTillFound + searchFor.Length);
            }

            // Add Remaining Text
            var theRun = this.GenerateRun(remainingText, false);
            if (theRun != null) {
                textBlock.Inlines.Add(theRun);
            }

            base.OnRender(drawingContext);
        }

        /// <summary>
        /// Returns null for null or empty input. Highlighted runs take the highlight brushes, and
        /// other runs take the control's own Background and Foreground.
        /// </summary>
        private Run GenerateRun(string searchedString, bool isHighlight) {
            return string.IsNullOrEmpty(searchedString)
            ? null
            : new Run(searchedString)
            {
                Background = isHighlight ? this.HighlightBackground : this.Background,
                Foreground = isHighlight ? this.HighlightForeground : this.Foreground
            };
        }
    }
}
