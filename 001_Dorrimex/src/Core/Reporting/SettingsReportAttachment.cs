/*
 * Attachment for the configuration file at Global.ConfigFilePath, resolved when the attachment is
 * about to be added. GetBytes returns null if the file no longer exists, which keeps it out of the
 * zip.
 */
using System.IO;
using Dorrimex.Framework.Logging;
using Dorrimex.Properties;

namespace Dorrimex.Core.Reporting
{
    /// <exclude />
    internal class SettingsReportAttachment : ReportAttachment
    {
        private string _filePath;

        public SettingsReportAttachment(ILogger logger) : base(logger)
        {
            Type = ReportAttachmentType.Settings;
            DisplayName = Resources.Feedback_Attachment_Settings;
        }

        protected override bool PerformPreActions()
        {
            _filePath = Global.ConfigFilePath;
            FileName = Path.GetFileName(_filePath);
            Tip = _filePath;
            return true;
        }

        protected override byte[] GetBytes()
        {
            return !File.Exists(_filePath) ? null : File.ReadAllBytes(_filePath);
        }
    }
}
