/*
 * Matches a string target by case-insensitive equality, by substring, by a Visual Basic Like
 * pattern or by a regular expression. Json.NET serializes its type and value, writing the type as
 * its enum name.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dorrimex.Framework.Conditions
{
    class StringCondition : Condition<string>
    {
        public StringCondition(StringConditionType type, string value)
        {
            Type = type;
            Value = value;
        }

        /// <summary>
        /// Left out of JSON because it only repeats Value.
        /// </summary>
        [JsonIgnore]
        public override string Expression => Value;

        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty("type")]
        public StringConditionType Type { get; }

        [JsonProperty("value")]
        public string Value { get; }

        protected override bool Check(string target)
        {
            switch (Type)
            {
                case StringConditionType.Equals:
                    return target.Equals(Value, StringComparison.OrdinalIgnoreCase);

                case StringConditionType.Contains:
                    // An empty Value is found at index 0, so Contains passes for any target.
                    return target.IndexOf(Value, StringComparison.OrdinalIgnoreCase) >= 0;

                case StringConditionType.Wildcard:
                    // In Like patterns, * matches any run of characters, ? matches one character
                    // and # matches one digit; Text comparison ignores case.
                    return LikeOperator.LikeString(target, Value, CompareMethod.Text);

                case StringConditionType.Regex:
                    // A new Regex is built on every check. The match is unanchored, so the pattern
                    // abc passes for the target xabcx, and an invalid pattern throws here.
                    var regex = new System.Text.RegularExpressions.Regex(Value, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    return regex.Match(target).Success;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override bool InnerEquals(Condition<string> other)
        {
            // Value is compared case-sensitively here even though checks ignore case, so values
            // that differ only in case make unequal conditions.
            return other is StringCondition con && Type == con.Type && string.Equals(Value, con.Value);
        }

        protected override int InnerGetHashCode()
        {
            int hashCode = 1696601061;
            hashCode = hashCode * -1521134295 + Type.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Value);
            return hashCode;
        }

        public override string ToString()
        {
            return $"{Type}: {Value}";
        }
    }
}
