/*
 * Attached properties that give an input control a placeholder. Setting Watermark on a
 * PasswordBox, TextBox or ComboBox hooks its load, focus and content-change events, and each of
 * those events recomputes ShowWatermark from whether the control is empty. ShowWatermark is
 * written by this class from the control's content. WrapWatermarkText and WatermarkStyle are only
 * stored and read back through their accessors.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zalrevel.Behaviors
{
    public static class WatermarkBehavior
    {
        public static readonly DependencyProperty WrapWatermarkTextProperty =
            DependencyProperty.RegisterAttached(
                "WrapWatermarkText",
                typeof(bool),
                typeof(WatermarkBehavior),
                new UIPropertyMetadata(false));

        public static bool GetWrapWatermarkText(DependencyObject obj)
        {
            return (bool)obj.GetValue(WrapWatermarkTextProperty);
        }

        public static void SetWrapWatermarkText(DependencyObject obj, bool value)
        {
            obj.SetValue(WrapWatermarkTextProperty, value);
        }

        /// <summary>
        /// Only this property has a change callback, so assigning Watermark is what wires a control
        /// up. The watermark value itself is never read in this class.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.RegisterAttached(
                "Watermark",
                typeof(object),
                typeof(WatermarkBehavior),
                new UIPropertyMetadata(null, WatermarkChanged));

        public static object GetWatermark(DependencyObject obj)
        {
            return obj.GetValue(WatermarkProperty);
        }

        public static void SetWatermark(DependencyObject obj, object value)
        {
            obj.SetValue(WatermarkProperty, value);
        }


        public static readonly DependencyProperty WatermarkStyleProperty =
            DependencyProperty.RegisterAttached(
                "WatermarkStyle",
                typeof(Style),
                typeof(WatermarkBehavior));

        public static Style GetWatermarkStyle(DependencyObject obj)
        {
            return (Style)obj.GetValue(WatermarkStyleProperty);
        }

        public static void SetWatermarkStyle(DependencyObject obj, Style value)
        {
            obj.SetValue(WatermarkStyleProperty, value);
        }

        /// <summary>
        /// Defaults to false and stays false until a Loaded, focus or change handler first calls
        /// CheckShowWatermark.
        /// </summary>
        public static readonly DependencyProperty ShowWatermarkProperty =
            DependencyProperty.RegisterAttached(
                "ShowWatermark",
                typeof(bool),
                typeof(WatermarkBehavior),
                new UIPropertyMetadata(false));

        public static bool GetShowWatermark(DependencyObject obj)
        {
            return (bool)obj.GetValue(ShowWatermarkProperty);
        }

        public static void SetShowWatermark(DependencyObject obj, bool value)
        {
            obj.SetValue(ShowWatermarkProperty, value);
        }

        private static void WatermarkChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Targets that are not a FrameworkElement are ignored, because the Loaded, GotFocus
            // and LostFocus events used below belong to FrameworkElement.
            if (obj is not FrameworkElement inputBox)
            {
                return;
            }

            // Handlers are added only when Watermark is first set, so a later change on the same
            // box adds no second set.
            if (e.OldValue != null)
            {
                return;
            }

            inputBox.GotFocus += (o, args) => { CheckShowWatermark(inputBox); };
            inputBox.LostFocus += (o, args) => { CheckShowWatermark(inputBox); };
            // Loaded gives the first evaluation; for example, a TextBox whose text starts empty
            // gets true as soon as it loads.
            inputBox.Loaded += (o, args) => { CheckShowWatermark(inputBox); };

            // Any other FrameworkElement gets only the three shared handlers, and
            // CheckShowWatermark then always sets false for it.
            switch (inputBox)
            {
                case PasswordBox pwBox:
                    pwBox.PasswordChanged += (o, args) => { CheckShowWatermark(inputBox); };
                    break;

                case TextBox textBox:
                    textBox.TextChanged += (o, args) => { CheckShowWatermark(inputBox); };
                    break;

                case ComboBox cb:
                    cb.SelectionChanged += (o, args) => { CheckShowWatermark(inputBox); };
                    break;
                    
            }

        }

        /// <summary>
        /// Works out whether the control is empty and stores the answer in ShowWatermark; any type
        /// not matched below leaves result at false.
        /// </summary>
        private static void CheckShowWatermark(DependencyObject inputBox)
        {
            bool result = false;


            switch (inputBox)
            {
                case PasswordBox pwBox:
                    // The SecureString is disposed right after its Length is read, and the
                    // password is never read here as plain text.
                    using (var secret = pwBox.SecurePassword)
                    {
                        result = secret.Length == 0;
                    }
                    break;

                case TextBox textBox:
                    result = string.IsNullOrEmpty(textBox.Text);
                    break;

                case ComboBox cb:
                    // SelectedIndex is -1 when nothing is selected, so an editable ComboBox with
                    // typed text but no selected item still gets true.
                    result = cb.SelectedIndex < 0;
                    break;
                    
            }

            inputBox.SetValue(ShowWatermarkProperty, result);
        }
    }
}
