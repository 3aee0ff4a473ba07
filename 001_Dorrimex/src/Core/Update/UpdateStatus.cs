/*
 * States of the update check, download and install, with a separate failure state for each of
 * those stages.
 */
namespace Dorrimex.Core.Update
{
    public enum UpdateStatus
    {
        NotChecked,
        CheckingForUpdate,
        DownloadingUpdate,
        UpdateAvailable,
        ReadyToInstall,
        UpToDate,
        FailedToCheck,
        FailedToDownload,
        FailedToInstall,
    }
}
