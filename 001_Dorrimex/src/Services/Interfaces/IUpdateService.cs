/*
 * Declares update checking and downloading as tasks, plus restart, installer launch, cancellation
 * and cleanup. Two events let listeners refresh when the status or the downloaded byte count
 * changes.
 */
using Dorrimex.Core.Update;
using System;
using System.Threading.Tasks;

namespace Dorrimex.Services.Interfaces
{
    interface IUpdateService
    {
        event EventHandler UpdateStatusChanged;
        event EventHandler DownloadBytesChanged;

        IUpdateChannel[] UpdateChannels { get; }
        IUpdateChannel CurrentUpdateChannel { get; }
        UpdateStatus UpdateStatus { get; }
        /// <summary>
        /// A byte holds 0 to 255, which covers a 0 to 100 percent value.
        /// </summary>
        byte DownloadPercent { get; }
        long DownloadedBytes { get; } // Downloaded size in bytes
        UpdateMetadata UpdateMetadata { get; }
        DateTime? LastChecked { get; } // When the last update check was performed

        Task CheckForUpdatesAsync();
        Task DownloadUpdateAsync();
        void RestartToInstallUpdate();
        void RunUpdateInstaller();
        void CancelOperations();
        void CleanUp();
    }
}
