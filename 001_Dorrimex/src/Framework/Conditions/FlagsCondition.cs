/*
 * Matches an enum value that has every bit of a stored flags value set, with equality and hashing
 * based on that stored value.
 */
using System;
using System.Collections.Generic;

namespace Dorrimex.Framework.Conditions
{
    class FlagsCondition : Condition<Enum>
    {
        public Enum Flags { get; }

        public FlagsCondition(Enum flags)
        {
            Flags = flags;
        }

        public override string Expression => Flags.ToString();


        public override string ToString()
        {
            return Flags.ToString();
        }

        protected override bool Check(Enum target)
        {
            // With Flags = A|B, target A|B|C passes and A alone fails; a zero Flags passes any
            // target.
            return target.HasFlag(Flags);
        }

        protected override bool InnerEquals(Condition<Enum> other)
        {
            return other is FlagsCondition flags &&
                   EqualityComparer<Enum>.Default.Equals(Flags, flags.Flags);
        }

        protected override int InnerGetHashCode()
        {
            // Explicitly unchecked so the multiply-add wraps on overflow instead of throwing.
            return unchecked(1733607010 * -1521134295 + EqualityComparer<Enum>.Default.GetHashCode(Flags));
        }
    }
}
