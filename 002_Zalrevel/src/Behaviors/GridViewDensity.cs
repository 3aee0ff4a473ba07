namespace Zalrevel.Behaviors
{
    /// <summary>
    /// The three different GridView densities
    /// </summary>
    public enum GridViewDensity
    {
        /// <summary>
        /// The low density GridView
        /// </summary>
        Low,

        /// <summary>
        /// The medium density GridView
        /// </summary>
        Medium,

        /// <summary>
        /// The high density GridView
        /// </summary>
        High,
    }
}
