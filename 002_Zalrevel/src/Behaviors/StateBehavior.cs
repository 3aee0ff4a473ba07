using System.Windows;

namespace Zalrevel.Behaviors
{
    /// <summary>
    /// Holds one States value per element, for styles and triggers to react to; it defaults to the
    /// first member, Normal.
    /// </summary>
    public static class StateBehavior
    {
        public static readonly DependencyProperty StateProperty = DependencyProperty.RegisterAttached(
            "State",
            typeof(States),
            typeof(StateBehavior));

        public static States GetState(DependencyObject obj) => (States)obj.GetValue(StateProperty);

        public static void SetState(DependencyObject obj, States value) => obj.SetValue(StateProperty, value);
    }
}
