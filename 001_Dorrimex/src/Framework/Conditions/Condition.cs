/*
 * Base for typed conditions. The public Check takes an object, casts it to T and runs the
 * subclass's typed check. Equality and hashing are passed to subclass members so that equal
 * conditions can be deduplicated.
 */
using System;

namespace Dorrimex.Framework.Conditions
{
    abstract class Condition<T> : ICondition
    {
        public abstract string Expression { get; }

        protected abstract bool Check(T target);

        protected abstract bool InnerEquals(Condition<T> other);

        protected abstract int InnerGetHashCode();

        public bool Check(object target)
        {
            // A null target, or one of another type, fails this pattern and throws.
            if (target is T t)
            {
                return Check(t);
            }

            throw new ArgumentException($"{nameof(target)} isn't {typeof(T)} type.");
        }

        public bool Equals(ICondition other)
        {
            return other is Condition<T> condition && InnerEquals(condition);
        }


        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime-type check keeps the cast below from failing.
            if (obj.GetType() != GetType()) return false;
            // Overload resolution picks Equals(ICondition) here, which defers to InnerEquals.
            return Equals((Condition<T>)obj);
        }

        public override int GetHashCode()
        {
            return InnerGetHashCode();
        }
    }
}
