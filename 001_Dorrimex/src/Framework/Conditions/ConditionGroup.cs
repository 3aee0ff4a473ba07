/*
 * Holds a fixed set of conditions for one target type and combines their results with a group
 * rule. The default constructor sets no conditions under All, so its Check returns true for every
 * target.
 */
using System.Linq;

namespace Dorrimex.Framework.Conditions
{
    class ConditionGroup<T>
    {
        public ConditionGroup()
        {
            GroupCheck = CheckEnum.All;
            Conditions = new Condition<T>[0];
        }

        public ConditionGroup(Condition<T>[] conditions, CheckEnum groupCheck = CheckEnum.All)
        {
            GroupCheck = groupCheck;
            Conditions = conditions;
        }

        public Condition<T>[] Conditions { get; }

        public CheckEnum GroupCheck { get; }

        public bool Check(T target)
        {
            // Every condition runs through the public object overload before the results are
            // combined.
            return ConditionResult.Group(GroupCheck, Conditions.Select(c => c.Check(target)).ToArray());
        }

        public override string ToString()
        {
            return $"{GroupCheck}: {string.Join("; ", Conditions.Select(c => c.ToString()))}";
        }
    }
}
