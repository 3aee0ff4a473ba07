/*
 * How certain a duplicate match is: none, possible or precise.
 */
namespace Dorrimex.Enums
{
    internal enum DuplicateAccuracy
    {
        None,
        Possible,
        Precise,
    }
}
