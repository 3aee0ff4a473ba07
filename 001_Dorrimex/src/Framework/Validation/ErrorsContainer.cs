/*
 * Stores validation errors per property name and calls the supplied callback whenever a property's
 * error list is set or removed, so the owner can raise its own errors-changed notification. A null
 * property name is stored under the empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrimex.Framework.Validation
{
    public class ErrorsContainer<T>
    {
        private static readonly T[] NoErrors = Array.Empty<T>();

        protected readonly Dictionary<string, List<T>> ValidationResults;

        protected readonly Action<string> RaiseErrorsChanged;

        public ErrorsContainer(Action<string> raiseErrorsChanged)
        {
            RaiseErrorsChanged = raiseErrorsChanged ?? throw new ArgumentNullException(nameof(raiseErrorsChanged));
            ValidationResults = new Dictionary<string, List<T>>();
        }

        /// <summary>
        /// A property stays registered only while it has at least one error, so any entry means
        /// there are errors.
        /// </summary>
        public bool HasErrors => ValidationResults.Count != 0;

        public IEnumerable<T> GetErrors(string propertyName)
        {
            var name = propertyName ?? string.Empty;
            // Returns the stored list itself, not a copy. Unknown names get a shared empty array.
            return ValidationResults.TryGetValue(name, out var results) ? results : NoErrors;
        }

        public IEnumerable<string> RegisteredPropertyNames => ValidationResults.Keys;

        public void ClearErrors(string propertyName)
        {
            SetErrors(propertyName, new List<T>());
        }

        public void SetErrors(string propertyName, IEnumerable<T> newValidationResults)
        {
            var name = propertyName ?? string.Empty;
            IList<T> newResults = newValidationResults?.ToList() ?? new List<T>();
            bool olds = ValidationResults.ContainsKey(name);
            bool news = newResults.Any();
            // Clearing a property that has no errors does nothing and raises no callback. A
            // non-empty list replaces the old one, and an empty or null list removes the entry. In
            // both cases the callback fires, even when the new errors equal the old ones.
            if (olds || news)
            {
                if (news)
                {
                    ValidationResults[name] = newResults.ToList();
                    RaiseErrorsChanged(name);
                }
                else
                {
                    ValidationResults?.Remove(name);
                    RaiseErrorsChanged(name);
                }
            }
        }
    }
}
