/*
 * Comparison operators for number conditions.
 */
namespace Dorrimex.Framework.Conditions
{
    public enum NumberOperationEnum
    {
        Equals,
        NotEqual,
        GreaterThan,
        LessThan,
        GreaterThanOrEqual,
        LessThanOrEqual,
    }
}
