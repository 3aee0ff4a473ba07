namespace Zalrevel.Behaviors
{
    /// <summary>
    /// The enumeration of the possible locations of an icon
    /// </summary>
    public enum IconLocation
    {
        /// <summary>
        /// Left
        /// </summary>
        Left,
        /// <summary>
        /// Right
        /// </summary>
        Right,
    }
}
