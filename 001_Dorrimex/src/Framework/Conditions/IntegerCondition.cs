/*
 * Compares a long target against a stored value using one of six operators. Two instances are
 * equal, and hash alike, when both operator and value match. Expression and ToString render the
 * same pair in different formats.
 */
using System;

namespace Dorrimex.Framework.Conditions
{
    class IntegerCondition : Condition<long>
    {
        public IntegerCondition(NumberOperationEnum operation, long value)
        {
            Operation = operation;
            Value = value;
        }

        public override string Expression => $"Operation: {Operation}; Value: {Value}";

        public NumberOperationEnum Operation { get; }

        public long Value { get; }

        /// <summary>
        /// The target is the left operand: with Value 10, GreaterThan fails for target 10 but
        /// GreaterThanOrEqual passes.
        /// </summary>
        protected override bool Check(long target)
        {
            switch (Operation)
            {
                case NumberOperationEnum.Equals:
                    return target == Value;

                case NumberOperationEnum.NotEqual:
                    return target != Value;

                case NumberOperationEnum.GreaterThan:
                    return target > Value;

                case NumberOperationEnum.LessThan:
                    return target < Value;

                case NumberOperationEnum.GreaterThanOrEqual:
                    return target >= Value;

                case NumberOperationEnum.LessThanOrEqual:
                    return target <= Value;

                default:
                    // An operator outside the six handled cases throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override bool InnerEquals(Condition<long> other)
        {
            return other is IntegerCondition con && Operation == con.Operation && Value == con.Value;
        }

        protected override int InnerGetHashCode()
        {
            // Mixes in Operation and Value, the same fields InnerEquals compares, so equal
            // conditions give equal hashes.
            int hashCode = 1354370054;
            hashCode = hashCode * -1521134295 + Operation.GetHashCode();
            hashCode = hashCode * -1521134295 + Value.GetHashCode();
            return hashCode;
        }

        public override string ToString()
        {
            return $"{Operation}: {Value}";
        }
    }
}
