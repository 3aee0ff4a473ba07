/*
 * Result of looking for a license; NotFound is the zero value.
 */
namespace Dorrimex.Framework.Licensing
{
    internal enum LicenseStatus
    {
        NotFound,

        Invalid,

        IsPresent,

        Error,
    }
}
