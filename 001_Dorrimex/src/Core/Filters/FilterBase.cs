/*
 * Defines the filter elements that decide whether one scanned item passes. Each element holds a
 * condition, and its Check picks the value to test against it: the item's name, its extension or
 * its size. Elements are written to JSON with their Name as a type tag and read back through
 * JsonFilterElementConverter. Two elements compare equal when their conditions do, which lets a
 * hash set drop repeated filters.
 */
using Dorrimex.Framework.Conditions;
using Caliburn.Micro;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Dorrimex.Core.Filters
{
    internal abstract class FilterBase : PropertyChangedBase
    {
        /// <summary>
        /// Every filter, whether a single element or a group, answers for one item at a time;
        /// FilterGroup implements this by combining its elements' answers.
        /// </summary>
        public abstract bool Check(OperationalItem item);
    }

    [JsonConverter(typeof(JsonFilterElementConverter))]
    internal abstract class FilterElement : FilterBase, IEquatable<FilterElement>
    {
        /// <summary>
        /// The value is the class name through nameof, and the JSON converter switches on it, so
        /// renaming a subclass stops filters stored under the old name from loading.
        /// </summary>
        [JsonProperty("name")]
        public abstract string Name { get; }

        [JsonProperty("condition")]
        public ICondition Condition { get; }

        protected FilterElement(ICondition condition)
        {
            Condition = condition;
        }

        public override string ToString() =>
            Condition.ToString();

        public bool Equals(FilterElement other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(Condition, other.Condition);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((FilterElement)obj);
        }

        /// <summary>
        /// A null condition hashes to 0, which matches Equals, where two null conditions compare
        /// equal.
        /// </summary>
        public override int GetHashCode()
        {
            if (Condition == null)
                return 0;

            return Condition.GetHashCode();
        }
    }

    internal class NameFilter : FilterElement
    {
        public NameFilter(StringCondition condition) : base(condition)
        {
        }

        public override bool Check(OperationalItem item)
        {
            string name;
            // ElementBase items are matched on FullName and duplicate groups on their Name; any
            // other item type throws ArgumentOutOfRangeException.
            switch (item)
            {
                case ElementBase eb:
                    name = eb.FullName;
                    break;
                case DuplicatesGroupBase dgb:
                    name = dgb.Name;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return Condition.Check(name);
        }

        public override string Name => nameof(NameFilter);

        public override string ToString() =>
            Condition.Expression;
    }

    internal class ExtensionFilter : FilterElement
    {
        public ExtensionFilter(StringCondition condition) : base(condition)
        {
        }

        public override bool Check(OperationalItem item)
        {
            // A directory never matches. A duplicates group matches when at least one of its files
            // has a matching extension, so a group with no files gives false.
            switch (item)
            {
                case FileElement fe:
                    return Condition.Check(fe.Extension);
                case DirectoryElement _:
                    return false;
                case DuplicatesGroupBase dgb:
                    return dgb.Duplicates.Any(fe => Condition.Check(fe.Extension));
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override string Name => nameof(ExtensionFilter);

        public override string ToString() =>
            Condition.Expression;
    }

    internal class SizeFilter : FilterElement
    {
        public SizeFilter(IntegerCondition condition) : base(condition)
        {
        }

        public override bool Check(OperationalItem item) =>
            Condition.Check(item.Size);

        public override string Name => nameof(SizeFilter);
    }
}
