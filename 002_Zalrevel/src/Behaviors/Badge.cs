/*
 * Declares two attached properties, a bool flag and an int count, that any DependencyObject can
 * carry through the static Get and Set accessors. Neither property has a change callback, so
 * setting them does nothing here. Their effect comes only from whatever reads or binds to them.
 */
namespace Zalrevel.Behaviors
{
    using System.Windows;

    public static class Badge
    {
        public static readonly DependencyProperty ShowCounterProperty =
            DependencyProperty.RegisterAttached("ShowCounter", typeof(bool), typeof(Badge));

        public static readonly DependencyProperty CountProperty =
            DependencyProperty.RegisterAttached("Count", typeof(int), typeof(Badge));

        public static bool GetShowCounter(DependencyObject obj)
        {
            return (bool)obj.GetValue(ShowCounterProperty);
        }

        public static void SetShowCounter(DependencyObject obj, bool value)
        {
            obj.SetValue(ShowCounterProperty, value);
        }

        public static int GetCount(DependencyObject obj)
        {
            return (int)obj.GetValue(CountProperty);
        }

        public static void SetCount(DependencyObject obj, int value)
        {
            obj.SetValue(CountProperty, value);
        }
    }
}
