/*
 * Validates a string property as a TCP/UDP port. Empty or non-string values get "not set", text
 * that int.TryParse cannot read gets "incorrect port", and numbers outside 1 to 65535 get the port
 * hint. Example: "8080" passes, "0" and "70000" fail with the hint, "abc" fails as incorrect.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Dorrimex.Properties;

namespace Dorrimex.Framework.Validation
{
    [AttributeUsage(AttributeTargets.Property)]
    class PortValidation : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var propertyNames = new[] { validationContext.MemberName };

            var str = value as string;
            if (string.IsNullOrEmpty(str))
            {
                return new ValidationResult(Resources.Validation_FieldNotSet, propertyNames);
            }

            int port;
            if (!int.TryParse(str, out port))
            {
                return new ValidationResult(Resources.Validation_IncorrectPort, propertyNames);
            }

            // 65536 is excluded, so 65535 is the highest accepted port.
            return port > 0 && port < 65536 ? ValidationResult.Success : new ValidationResult(Resources.Validation_PortHint, propertyNames);
        }
    }
}
