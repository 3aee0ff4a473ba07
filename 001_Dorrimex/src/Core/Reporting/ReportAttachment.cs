/*
 * Base for feedback report attachments: subclasses set Type, DisplayName, FileName and Tip and
 * supply the bytes. The public PerformPreAddActions and GetAttachmentBytes wrap the protected
 * hooks, log any exception, and turn it into false or null. File-based subclasses set their path
 * in the pre-add hook, so that hook must run before the bytes are read.
 */
using System;
using Dorrimex.Framework.Logging;

namespace Dorrimex.Core.Reporting
{
    /// <exclude />
    internal abstract class ReportAttachment
    {
        protected readonly ILogger Logger;

        protected ReportAttachment(ILogger logger)
        {
            Logger = logger;
            Focusable = true;
            CanRemove = true;
        }

        public bool CanRemove { get; set; }

        public ReportAttachmentType Type { get; protected set; }

        public string DisplayName { get; protected set; }

        public string FileName { get; protected set; }

        public string Tip { get; protected set; }

        public bool Focusable { get; protected set; }

        public void GenerateUniqueFileName()
        {
            // Prefixes a new GUID, so "log.txt" becomes "<guid>-log.txt", and an empty name
            // becomes the bare GUID.
            FileName = string.IsNullOrEmpty(FileName) ? Guid.NewGuid().ToString() : Guid.NewGuid() + "-" + FileName;
        }

        public bool PerformPreAddActions()
        {
            try
            {
                return PerformPreActions();
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to perform actions before adding report attachment.");
            }
            return false;
        }

        public byte[] GetAttachmentBytes()
        {
            try
            {
                return GetBytes();
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to get attachment data.");
            }
            return null;
        }

        protected virtual bool PerformPreActions()
        {
            return true;
        }

        protected abstract byte[] GetBytes();
    }
}
