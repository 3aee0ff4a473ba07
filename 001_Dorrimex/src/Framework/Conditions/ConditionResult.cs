/*
 * Reduces a list of boolean results to one result by a group rule.
 */
using System;
using System.Linq;

namespace Dorrimex.Framework.Conditions
{
    class ConditionResult
    {
        /// <summary>
        /// On an empty array, All and NoneSatisfy give true, and AtLeastOne and OnlyOne give false.
        /// </summary>
        public static bool Group(CheckEnum check, params bool[] values)
        {
            switch (check)
            {
                case CheckEnum.All:
                    return values.All(v => v);

                case CheckEnum.AtLeastOne:
                    return values.Any(v => v);

                case CheckEnum.NoneSatisfy:
                    return values.All(v => !v);

                case CheckEnum.OnlyOne:
                    // Take(2) stops at the second true, so [true, false, true] yields a count of 2
                    // and the result false.
                    return values.Where(v => v).Take(2).Count() == 1;

                default:
                    throw new ArgumentOutOfRangeException(nameof(check), check, null);
            }
        }
    }
}
