namespace Dorrimex.Framework
{
    /// <summary>
    /// Unit a size is written in: Auto picks the largest unit the size reaches.
    /// </summary>
    public enum UnitSizeType
    {
        Auto,
        kB,
    }
}
