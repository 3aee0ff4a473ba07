/*
 * Holds a feedback report and an ordered list of attachments, and packs their contents into one
 * zip. AddAttachment keeps file names unique, ignoring case, by prefixing a GUID on a clash. The
 * zip skips any attachment whose bytes come back null.
 */
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using Dorrimex.Framework.Logging;
using Calnovik.Shared.Reporting;

namespace Dorrimex.Core.Reporting
{
    /// <exclude />
    internal class ReportWithAttachments
    {
        private readonly ILogger _logger;
        private readonly List<ReportAttachment> _attachments;

        public ReportWithAttachments(ILogger logger, FeedbackReportBase report)
        {
            _logger = logger;
            _attachments = new List<ReportAttachment>();
            Report = report;
        }

        public FeedbackReportBase Report { get; }

        public void AddFeedbackReportBodyAsAttachment()
        {
            // The report text becomes a text attachment placed first in the list.
            var reportBody = new TextReportAttachment(_logger, string.Empty, Global.ReportBodyAttachmentFileName, Report.GetReportText());
            AddAttachment(reportBody, true);
        }

        public void AddAttachment(ReportAttachment attachment, bool addToBeginning = false)
        {
            // A nameless attachment gets a GUID name before the duplicate check.
            if (string.IsNullOrEmpty(attachment.FileName))
            {
                attachment.GenerateUniqueFileName();
            }
            // On a case-insensitive name clash only the incoming attachment is renamed, so "a.txt"
            // becomes "<guid>-a.txt". The new name is not checked again.
            if (_attachments.FirstOrDefault(attach => string.Equals(attach.FileName, attachment.FileName, System.StringComparison.OrdinalIgnoreCase)) != null)
            {
                attachment.GenerateUniqueFileName();
            }
            if (addToBeginning)
            {
                _attachments.Insert(0, attachment);
            }
            else
            {
                _attachments.Add(attachment);
            }
        }

        public IReadOnlyCollection<ReportAttachment> Attachments => _attachments;

        public byte[] GetAttachmentZipData()
        {
            // With no attachments, or none that yield bytes, the result is null rather than an
            // empty zip.
            if (!Attachments.Any())
            {
                return null;
            }
            var wasAdded = false;
            using (var memory = new System.IO.MemoryStream())
            {
                using (var zipArchive = new ZipArchive(memory, ZipArchiveMode.Create, false))
                {
                    foreach (var attachment in Attachments)
                    {
                        var attachmentBytes = attachment.GetAttachmentBytes();
                        if (attachmentBytes == null)
                        {
                            continue;
                        }
                        wasAdded = true;
                        using (var entryStream = zipArchive.CreateEntry(attachment.FileName, global::System.IO.Compression.CompressionLevel.Optimal).Open())
                        {
                            var ms = new System.IO.MemoryStream(attachmentBytes);
                            ms.CopyTo(entryStream);
                        }
                    }
                }
                // The memory is read after the archive is disposed, which finishes writing it;
                // MemoryStream.ToArray still works once the stream is closed.
                return wasAdded ? memory.ToArray() : null;
            }
        }
    }
}
