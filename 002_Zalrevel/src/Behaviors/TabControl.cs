/*
 * Holds tab-strip settings (margin, font size, font family and background) as attached properties
 * on an element, for a style or template to read. None of them registers metadata or a callback,
 * so setting one only stores the value. Unset values read as a zero Thickness, a font size of 0,
 * and null for the font family and background.
 */
using System.Windows;
using System.Windows.Media;

namespace Zalrevel.Behaviors
{
    /// <summary>
    /// The name matches the WPF TabControl, but inside the Zalrevel.Behaviors namespace the short
    /// name TabControl resolves to this class.
    /// </summary>
    public static class TabControl
    {
        #region TabsMargin

        public static readonly DependencyProperty TabsMarginProperty = DependencyProperty.RegisterAttached("TabsMargin", typeof(Thickness), typeof(TabControl));

        public static Thickness GetTabsMargin(DependencyObject obj) => (Thickness)obj.GetValue(TabsMarginProperty);

        public static void SetTabsMargin(DependencyObject obj, Thickness value) => obj.SetValue(TabsMarginProperty, value);
        #endregion

        #region TabsFontSize Attached Property
        /// <summary>
        /// Registered with no default, so an unset value reads as 0 rather than any inherited font
        /// size.
        /// </summary>
        public static readonly DependencyProperty TabsFontSizeProperty = DependencyProperty.RegisterAttached("TabsFontSize", typeof(double), typeof(TabControl));

        public static double GetTabsFontSize(DependencyObject obj) => (double)obj.GetValue(TabsFontSizeProperty);

        public static void SetTabsFontSize(DependencyObject obj, double value) => obj.SetValue(TabsFontSizeProperty, value);
        #endregion

        #region TabsFontFamily
        public static readonly DependencyProperty TabsFontFamilyProperty = DependencyProperty.RegisterAttached("TabsFontFamily", typeof(FontFamily), typeof(TabControl));

        public static FontFamily GetTabsFontFamily(DependencyObject obj) => (FontFamily)obj.GetValue(TabsFontFamilyProperty);

        public static void SetTabsFontFamily(DependencyObject obj, FontFamily value) => obj.SetValue(TabsFontFamilyProperty, value);
        #endregion

        #region TabsBackground
        public static readonly DependencyProperty TabsBackgroundProperty = DependencyProperty.RegisterAttached("TabsBackground", typeof(Brush), typeof(TabControl));

        public static Brush GetTabsBackground(DependencyObject obj) => (Brush)obj.GetValue(TabsBackgroundProperty);

        public static void SetTabsBackground(DependencyObject obj, Brush value) => obj.SetValue(TabsBackgroundProperty, value);
        #endregion
    }
}
