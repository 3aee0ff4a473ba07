namespace Zalrevel.Behaviors
{
    /// <summary>
    /// An enumeration of all possible states for a component
    /// </summary>
    public enum States
    {
        /// <summary>
        /// Normal is the first member, so it is the default value.
        /// </summary>
        Normal,
        Pressed,
        Hover,
        Disabled
    }
}
