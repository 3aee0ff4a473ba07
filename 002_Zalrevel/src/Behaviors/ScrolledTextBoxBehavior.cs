/*
 * Keeps a TextBox scrolled to its end. Setting AlwaysScrollToEnd to true scrolls once right away
 * and then again after each text change, and setting it to false removes that TextChanged handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Zalrevel.Behaviors
{
    public static class ScrolledTextBoxBehavior
    {
        #region AlwaysScrollToEnd Implementation
        public static readonly DependencyProperty AlwaysScrollToEndProperty = DependencyProperty.RegisterAttached(
          "AlwaysScrollToEnd", typeof(bool), typeof(ScrolledTextBoxBehavior), new PropertyMetadata(false, OnAlwaysScrollToEndChanged));

        public static bool GetAlwaysScrollToEnd(DependencyObject obj) => (bool)obj.GetValue(AlwaysScrollToEndProperty);

        public static void SetAlwaysScrollToEnd(DependencyObject obj, bool value) => obj.SetValue(AlwaysScrollToEndProperty, value);

        private static void OnAlwaysScrollToEndChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Attaching the property to anything other than a TextBox throws, even when the value
            // being set is false.
            if (sender is TextBox tbox)
            {
                if (e.NewValue is bool && (bool)e.NewValue)
                {
                    // Scrolls immediately, so existing text is shown at its end before any further
                    // change arrives.
                    tbox.ScrollToEnd();
                    tbox.TextChanged += OnTextChanged;
                }
                else
                {
                    tbox.TextChanged -= OnTextChanged;
                }
            }
            else
            {
                throw new InvalidOperationException("The attached AlwaysScrollToEnd property can only be applied to TextBox instances.");
            }
        }

        private static void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            ((TextBox)sender).ScrollToEnd();
        }
        #endregion
    }
}
