/*
 * Attachment for an image the user picks in an open-file dialog filtered to png and jpeg files.
 * Cancelling the dialog makes the pre-add step return false, so nothing is added.
 */
using System.IO;
using Dorrimex.Framework.Logging;
using Dorrimex.Properties;
using Microsoft.Win32;

namespace Dorrimex.Core.Reporting
{
    /// <exclude />
    internal class ImageReportAttachment : ReportAttachment
    {
        private string _filePath;

        public ImageReportAttachment(ILogger logger) : base(logger)
        {
            Type = ReportAttachmentType.Image;
        }

        protected override bool PerformPreActions()
        {
            var dialog = new OpenFileDialog { Filter = Resources.FileType_Images + "|*.png;*.jpg;*.jpeg" };
            // ShowDialog returns a nullable bool, and only true counts as a choice.
            if (dialog.ShowDialog() == true)
            {
                _filePath = dialog.FileName;
                // SafeFileName is the name without its folder and becomes the zip entry name,
                // while the full path goes to the tip.
                FileName = dialog.SafeFileName;
                DisplayName = Resources.Feedback_Attachment_Image + ": " + dialog.SafeFileName;
                Tip = dialog.FileName;
                return true;
            }
            return false;
        }

        protected override byte[] GetBytes()
        {
            return !File.Exists(_filePath) ? null : File.ReadAllBytes(_filePath);
        }
    }
}
