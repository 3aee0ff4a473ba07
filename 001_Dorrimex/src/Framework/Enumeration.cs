using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Dorrimex.Framework
{
    /// <summary>
    /// Base of enum-like classes whose members are public static fields of the class itself. Two
    /// instances are equal when they have the same type and Id.
    /// </summary>
    public abstract class Enumeration
    {
        protected Enumeration()
        {
        }

        protected Enumeration(int id, string displayName)
        {
            Id = id;
            DisplayName = displayName;
        }

        public int Id { get; }

        public string DisplayName { get; }

        /// <summary>
        /// The public static fields of T that hold a T, in declaration order.
        /// </summary>
        public static IEnumerable<T> GetAll<T>() where T : Enumeration, new()
        {
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                .Select(f => f.GetValue(null))
                .OfType<T>();
        }

        /// <summary>
        /// Throws when no member of T has the given Id.
        /// </summary>
        public static T FromValue<T>(int value) where T : Enumeration, new()
        {
            return GetAll<T>().FirstOrDefault(x => x.Id == value)
                   ?? throw new ArgumentOutOfRangeException(nameof(value), value, $"No {typeof(T).Name} has this id.");
        }

        public override string ToString() => DisplayName;

        public override bool Equals(object obj)
        {
            return obj is Enumeration other && other.GetType() == GetType() && other.Id == Id;
        }

        public override int GetHashCode() => Id.GetHashCode();
    }
}
