/*
 * Attachment for the current log file. It refuses to be added when that file does not exist, and
 * it reads the file only when the bytes are requested.
 */
using System.IO;
using Dorrimex.Framework.Logging;
using Dorrimex.Properties;

namespace Dorrimex.Core.Reporting
{
    /// <exclude />
    internal class LogsReportAttachment : ReportAttachment
    {
        private string _filePath;

        public LogsReportAttachment(ILogger logger) : base(logger)
        {
            Type = ReportAttachmentType.Logs;
            DisplayName = Resources.Feedback_Attachment_Logs;
        }

        protected override bool PerformPreActions()
        {
            var filePath = Logger.GetCurrentLogFilePath();
            if (!File.Exists(filePath))
            {
                return false;
            }
            _filePath = filePath;
            FileName = Path.GetFileName(_filePath);
            Tip = _filePath;
            return true;
        }

        protected override byte[] GetBytes()
        {
            if (!File.Exists(_filePath))
            {
                return null;
            }
            // FileShare.ReadWrite lets the file be opened while another handle still has it open
            // for writing. The stream is copied into memory to get the bytes.
            using (var stream = new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
