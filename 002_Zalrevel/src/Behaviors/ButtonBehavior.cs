/*
 * Declares two attached properties, a Style and a Geometry icon, each with static Get and Set
 * accessors. Neither has a change callback, so setting them triggers nothing here and only makes
 * the values available to bindings or setters.
 */
namespace Zalrevel.Behaviors
{
    using System.Windows;
    using System.Windows.Media;

    public static class ButtonBehavior
    {
        public static readonly DependencyProperty ContainerStyleProperty =
            DependencyProperty.RegisterAttached("ContainerStyle", typeof(Style), typeof(ButtonBehavior));

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.RegisterAttached("Icon", typeof(Geometry), typeof(ButtonBehavior));

        public static Style GetContainerStyle(DependencyObject obj)
        {
            return (Style)obj.GetValue(ContainerStyleProperty);
        }

        public static void SetContainerStyle(DependencyObject obj, Style value)
        {
            obj.SetValue(ContainerStyleProperty, value);
        }

        /// <summary>
        /// Returns null when no icon was set, because a reference-typed attached property
        /// registered without metadata defaults to null.
        /// </summary>
        public static Geometry GetIcon(DependencyObject obj)
        {
            return (Geometry)obj.GetValue(IconProperty);
        }

        public static void SetIcon(DependencyObject obj, Geometry value)
        {
            obj.SetValue(IconProperty, value);
        }
    }
}
