/*
 * Declares two Thickness attached properties with no change callbacks, so setting them only stores
 * a value on the element for styles or templates to read. Nothing in this code reads them or
 * changes layout. Both default to a zero Thickness, since they are registered without metadata.
 */
using System.Windows;

namespace Zalrevel.Behaviors
{
    public static class ScrollViewerBehavior
    {
        public static readonly DependencyProperty VerticalScrollBarMarginProperty = DependencyProperty.RegisterAttached(
            "VerticalScrollBarMargin",
            typeof(Thickness),
            typeof(ScrollViewerBehavior)
        );

        public static Thickness GetVerticalScrollBarMargin(DependencyObject obj) => (Thickness)obj.GetValue(VerticalScrollBarMarginProperty);

        public static void SetVerticalScrollBarMargin(DependencyObject obj, Thickness value) => obj.SetValue(VerticalScrollBarMarginProperty, value);

        public static readonly DependencyProperty HorizontalScrollBarMarginProperty = DependencyProperty.RegisterAttached(
            "HorizontalScrollBarMargin",
            typeof(Thickness),
            typeof(ScrollViewerBehavior)
        );

        public static Thickness GetHorizontalScrollBarMargin(DependencyObject obj) => (Thickness)obj.GetValue(HorizontalScrollBarMarginProperty);

        public static void SetHorizontalScrollBarMargin(DependencyObject obj, Thickness value) => obj.SetValue(HorizontalScrollBarMarginProperty, value);
    }
}
