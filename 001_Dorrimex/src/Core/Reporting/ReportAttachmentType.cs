/*
 * Kind of attachment on a report; None is the zero value.
 */
namespace Dorrimex.Core.Reporting
{
    internal enum ReportAttachmentType
    {
        None,
        Text,
        Image,
        Logs,
        Settings,
        Filters,
    }
}
