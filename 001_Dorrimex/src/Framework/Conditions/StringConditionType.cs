/*
 * How a string condition matches: equality, substring, wildcard or regex.
 */
namespace Dorrimex.Framework.Conditions
{
    public enum StringConditionType
    {
        Equals,
        Contains,
        Wildcard,
        Regex,
    }
}
