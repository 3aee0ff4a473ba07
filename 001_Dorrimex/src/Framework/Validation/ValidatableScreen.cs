using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Caliburn.Micro;

namespace Dorrimex.Framework.Validation
{
    /// <summary>
    /// A Screen that reports validation errors to its bindings, by the same rules as
    /// ValidatablePropertyChangedBase: data annotation attributes through Validate, or a result
    /// computed by the caller through ValidateWithFunc.
    /// </summary>
    public class ValidatableScreen : Screen, INotifyDataErrorInfo
    {
        private readonly ErrorsContainer<string> _errorsContainer;

        public ValidatableScreen()
        {
            _errorsContainer = new ErrorsContainer<string>(OnErrorsChanged);
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors => _errorsContainer.HasErrors;

        public IEnumerable GetErrors(string propertyName) => _errorsContainer.GetErrors(propertyName);

        protected void ClearErrors(string propertyName)
        {
            _errorsContainer.ClearErrors(propertyName);
        }

        /// <summary>
        /// Sets the errors of the property from what the function returns; a null function or a
        /// successful result clears them.
        /// </summary>
        protected void ValidateWithFunc(Func<ValidationResult> validate, string propertyName)
        {
            var result = validate?.Invoke();
            if (result == ValidationResult.Success)
            {
                _errorsContainer.ClearErrors(propertyName);
                return;
            }

            _errorsContainer.SetErrors(propertyName, new[] { result.ErrorMessage });
        }

        protected void Validate()
        {
            var validationResults = new List<ValidationResult>();
            Validator.TryValidateObject(this, new ValidationContext(this), validationResults, true);

            // A result naming several members counts for each of them; one naming none is dropped.
            var errors = validationResults
                .SelectMany(r => r.MemberNames, (r, m) => new { r, m })
                .GroupBy(a => a.m, a => a.r.ErrorMessage)
                .ToList();

            foreach (var error in errors)
            {
                _errorsContainer.SetErrors(error.Key, error);
            }

            // Properties with errors from an earlier pass and none now are cleared.
            foreach (var name in _errorsContainer.RegisteredPropertyNames.Except(errors.Select(e => e.Key)).ToList())
            {
                _errorsContainer.ClearErrors(name);
            }
        }

        private void OnErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            NotifyOfPropertyChange(nameof(HasErrors));
        }
    }
}
