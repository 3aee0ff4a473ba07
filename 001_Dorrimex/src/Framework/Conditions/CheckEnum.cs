/*
 * How many conditions must hold: all, at least one, none or exactly one.
 */
namespace Dorrimex.Framework.Conditions
{
    public enum CheckEnum
    {
        All,

        AtLeastOne,

        NoneSatisfy,

        OnlyOne,
    }
}
