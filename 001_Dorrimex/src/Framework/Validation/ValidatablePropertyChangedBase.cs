/*
 * Adds data-annotation validation to a Caliburn.Micro property-changed base and reports the
 * results through INotifyDataErrorInfo. Errors are kept per property in a container whose change
 * callback raises ErrorsChanged and a HasErrors notification. ValidateProperty checks one
 * property, whose name defaults to the calling member, while Validate checks the whole object and
 * clears properties that now pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using Caliburn.Micro;

namespace Dorrimex.Framework.Validation
{
  public class ValidatablePropertyChangedBase : PropertyChangedBase, INotifyDataErrorInfo
  {
    private readonly ErrorsContainer<string> _errorsContainer;

    public ValidatablePropertyChangedBase()
    {
      _errorsContainer = new ErrorsContainer<string>(OnErrorsChanged);
    }

    public bool HasErrors => _errorsContainer.HasErrors;

    public IEnumerable GetErrors(string propertyName) => _errorsContainer.GetErrors(propertyName);

    protected virtual void ValidateProperty(object propertyValue, [CallerMemberName] string propertyName = null)
    {
      List<ValidationResult> validationResults = new List<ValidationResult>();
      ValidationContext validationContext = new ValidationContext(this) { MemberName = propertyName };

      if (Validator.TryValidateProperty(propertyValue, validationContext, validationResults))
      {
        _errorsContainer.ClearErrors(propertyName);
        return;
      }
      _errorsContainer.SetErrors(propertyName, validationResults.Select(x => x.ErrorMessage));
    }

    protected virtual void Validate()
    {
      List<ValidationResult> validationResults = new List<ValidationResult>();
      ValidationContext objectValidationContext = new ValidationContext(this);

      Validator.TryValidateObject(this, objectValidationContext, validationResults, true);

      // Splits each result into one pair per member name and groups the pairs by name, so a result
      // naming both Start and End is stored under both. Results with no member names are dropped.
      IEnumerable<IGrouping<string, ValidationResult>> errors = validationResults
        .SelectMany(r => r.MemberNames, (r, m) => new { r, m })
        .GroupBy(a => a.m, a => a.r)
        .Select(g => g);

      List<string> erroringPropertiesNames = new List<string>();

      foreach (IGrouping<string, ValidationResult> error in errors)
      {
        erroringPropertiesNames.Add(error.Key);

        _errorsContainer.SetErrors(error.Key, error.Select(x => x.ErrorMessage));
      }

      // Properties that had errors before but are absent from this run now pass, so their errors
      // are cleared.
      foreach (string errorKey in _errorsContainer.RegisteredPropertyNames.Except(erroringPropertiesNames).ToList())
        _errorsContainer.ClearErrors(errorKey);
    }

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    private void OnErrorsChanged(string propertyName)
    {
      ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));

      // HasErrors is read from the container, so bindings see it change only through this
      // notification.
      NotifyOfPropertyChange(nameof(HasErrors));
    }
  }
}
