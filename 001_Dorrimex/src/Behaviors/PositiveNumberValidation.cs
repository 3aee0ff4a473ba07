/*
 * Accepts any string that uint.TryParse can read. Empty or non-string values get "not set";
 * anything else that fails to parse, such as "-5", "abc" or "4294967296" (one above uint's
 * maximum), gets the positive-number message. "0" parses as uint and passes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Dorrimex.Properties;

namespace Dorrimex.Behaviors
{
    [AttributeUsage(AttributeTargets.Property)]
    class PositiveNumberValidation : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var propertyNames = new[] { validationContext.MemberName };

            var str = value as string;
            if (string.IsNullOrEmpty(str))
            {
                return new ValidationResult(Resources.Validation_FieldNotSet, propertyNames);
            }

            uint number;
            if (!uint.TryParse(str, out number))
            {
                return new ValidationResult(Resources.Validation_NumberMustBePositive, propertyNames);
            }

            return ValidationResult.Success;
        }
    }
}
