/*
 * Defines three fixed exclusion reasons: error, filtered and not supported. Each has an id, a
 * localized display name and a localized description. Scan skip codes are mapped onto these
 * reasons.
 */
using Dorrimex.Core.FileSystem;
using Dorrimex.Framework;
using Dorrimex.Properties;
using System;

namespace Dorrimex.Core
{
  public class ExclusionReason : Enumeration
  {
    public static ExclusionReason Error = new ExclusionReason(0, Dorrimex.Properties.Resources.Exclusions_Reason_Error, Dorrimex.Properties.Resources.Exclusions_Reason_Error_Desc);
    public static ExclusionReason Filtered = new ExclusionReason(1, Dorrimex.Properties.Resources.Exclusions_Reason_Filtered, Dorrimex.Properties.Resources.Exclusions_Reason_Filtered_Desc);
    public static ExclusionReason NotSupported = new ExclusionReason(2, Dorrimex.Properties.Resources.Exclusions_Reason_NotSupported, Dorrimex.Properties.Resources.Exclusions_Reason_NotSupported_Desc);
    public string Description { get; }

    public ExclusionReason()
    {
    }

    private ExclusionReason(int id, string displayName, string description)
      : base(id, displayName)
    {
      this.Description = description;
    }

    /// <summary>
    /// Path, attribute and size filters count as Filtered. Reparse points and unreadable sizes
    /// count as NotSupported. Exceptions and access denials count as Error. Any other skip code
    /// throws ArgumentOutOfRangeException, so a new SkipCode value needs its own case here.
    /// </summary>
    public static ExclusionReason FromSkipCode(SkipCode skipCode)
    {
      switch (skipCode)
      {
        case SkipCode.FilterByPath:
        case SkipCode.FilterByAttributes:
        case SkipCode.FilterBySize:
          return ExclusionReason.Filtered;
        case SkipCode.ReparsePoint:
        case SkipCode.UnableToReadSize:
          return ExclusionReason.NotSupported;
        case SkipCode.Exception:
        case SkipCode.AccessDenied:
          return ExclusionReason.Error;
        default:
          throw new ArgumentOutOfRangeException(nameof (skipCode), skipCode, null);
      }
    }
  }
}
