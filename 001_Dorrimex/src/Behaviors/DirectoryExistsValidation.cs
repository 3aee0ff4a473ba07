/*
 * Validates a property meant to hold an existing directory path. A value that is not a string
 * counts as empty and is accepted or rejected as required by AllowNullOrEmpty. Otherwise the path
 * must be fully qualified and name an existing directory, and any exception while checking is
 * reported as not found. Each result names the validated member.
 */
using System.ComponentModel.DataAnnotations;
using System;
using System.IO;
using Dorrimex.Framework.FileSystem;
using Dorrimex.Properties;

namespace Dorrimex.Framework.Validation
{
    [AttributeUsage(AttributeTargets.Property)]
    class DirectoryExistsValidation : ValidationAttribute
    {
        /// <summary>
        /// Defaults to false, so an empty value is reported as a required field.
        /// </summary>
        public bool AllowNullOrEmpty { get; set; }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var propertyNames = new[] { validationContext.MemberName };

            var str = value as string;

            if (string.IsNullOrEmpty(str))
            {
                // Allow empty strings?
                return AllowNullOrEmpty ? ValidationResult.Success : new ValidationResult(Resources.Validation_FieldRequired, propertyNames);
            }

            try
            {
                // A relative path such as "Logs" is rejected here, before Directory.Exists could
                // resolve it against the current directory.
                if (!PathNetStandard.IsPathFullyQualified(str))
                {
                    return new ValidationResult(Resources.Validation_FqPathRequired, propertyNames);
                }

                return Directory.Exists(str) ? ValidationResult.Success : new ValidationResult(Resources.Validation_DirectoryNotFound, propertyNames);
            }
            catch (Exception)
            {
                // Errors thrown while checking the path are reported as directory not found.
                return new ValidationResult(Resources.Validation_DirectoryNotFound, propertyNames);
            }
        }
    }
}
