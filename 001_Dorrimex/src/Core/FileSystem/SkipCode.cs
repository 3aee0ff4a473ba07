/*
 * Reasons an entry was left out of a scan. Each member's Display attribute names a static property
 * on Resources, and DisplayAttribute reads the localized description through that property at run
 * time. Because nameof must resolve when the code compiles, a new member needs a matching
 * Resources entry. Exception is the zero value.
 */
using System.ComponentModel.DataAnnotations;
using Dorrimex.Properties;

namespace Dorrimex.Core.FileSystem
{
    public enum SkipCode
    {
        [Display(ResourceType = typeof(Resources), Description = nameof(Resources.SkipCode_Exception))]
        Exception,
        [Display(ResourceType = typeof(Resources), Description = nameof(Resources.SkipCode_FilterByPath))]
        FilterByPath,
        [Display(ResourceType = typeof(Resources), Description = nameof(Resources.SkipCode_FilterByAttributes))]
        FilterByAttributes,
        [Display(ResourceType = typeof(Resources), Description = nameof(Resources.SkipCode_FilterBySize))]
        FilterBySize,
        [Display(ResourceType = typeof(Resources), Description = nameof(Resources.SkipCode_AccessDenied))]
        AccessDenied,
        [Display(ResourceType = typeof(Resources), Description = nameof(Resources.SkipCode_ReparsePoint))]
        ReparsePoint,
        [Display(ResourceType = typeof(Resources), Description = nameof(Resources.SkipCode_UnableToReadSize))]
        UnableToReadSize,
    }
}
