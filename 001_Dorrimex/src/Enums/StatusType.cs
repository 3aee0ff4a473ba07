/*
 * Status states for indicators; None is the zero value.
 */
namespace Dorrimex.Enums
{
    public enum StatusType
    {
        None,
        Busy,
        True,
        False,
        Attention,
        Unknown,
        Error,
    }
}
