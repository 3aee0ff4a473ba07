/*
 * Declares an attached CornerRadius property with static accessors and no change callback, so it
 * only stores a value for styles or bindings to read. An unset value reads as a zero radius.
 */
namespace Zalrevel.Behaviors
{
    using System.Windows;

    public static class BorderBehavior
    {
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(BorderBehavior));

        public static CornerRadius GetCornerRadius(DependencyObject obj)
        {
            return (CornerRadius)obj.GetValue(CornerRadiusProperty);
        }

        public static void SetCornerRadius(DependencyObject obj, CornerRadius value)
        {
            obj.SetValue(CornerRadiusProperty, value);
        }
    }
}
