/*
 * Checks the selected update channel for a newer release, downloads the installer to a fixed path
 * in the common app data folder, and later runs it. UpdateStatus drives the flow: setting it
 * raises UpdateStatusChanged, resets the byte count, and on ReadyToInstall stores the protected
 * reference hash. CheckForUpdatesAsync and DownloadUpdateAsync share one cancellation source that
 * CancelOperations triggers, and each returns at once while a check or download is running.
 * RestartToInstallUpdate restarts the application, and RunUpdateInstaller verifies the file
 * against the stored hash before starting it and terminating the application, while CleanUp
 * removes both the hash and the file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dorrimex.Core;
using Dorrimex.Core.Notifications;
using Dorrimex.Core.Update;
using Dorrimex.Framework;
using Dorrimex.Framework.Logging;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using JetBrains.Annotations;

namespace Dorrimex.Services.Implementations
{
  /// <summary>
  /// Service for update.
  /// </summary>
  internal sealed class UpdateService : IUpdateService
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public UpdateService([NotNull] ILogger logger, [NotNull] ISettingsService settings,
      [NotNull] IPersistentService persistentService, [NotNull] IDownloader downloader)
    {
      _logger = logger;
      _settings = settings;
      _persistentService = persistentService;
      _downloader = downloader;

      // Channels are built before an empty setting is filled in; CurrentUpdateChannel then picks
      // by build code level when the setting is empty, and its id becomes the stored channel.
      UpdateChannels = GetAllowedChannels(_settings.UpdateChannel);

      // Define the update channel for current user
      if(string.IsNullOrEmpty(_settings.UpdateChannel))
        _settings.UpdateChannel = CurrentUpdateChannel.Id;
    }

    #region Private Methods

    /// <summary>
    /// Check update file if present.
    /// </summary>
    private bool CheckUpdateFile([NotNull] string filePath, string sha256)
    {
      // Returns true only when the file exists, a reference hash is given and the file's SHA-256
      // equals it; every other path, including an exception while hashing, logs the reason and
      // returns false.
      if (File.Exists(filePath))
      {
        if (!string.IsNullOrEmpty(sha256))
          try
          {
            // The reference is a hex string, turned into bytes so it can be compared with the
            // computed digest.
            var byteSha = Hash.HexStringToBytes(sha256);
            var fileSha = Hash.GetSha256(filePath);
            if (Hash.Equals(byteSha, fileSha))
            {
              _logger.Info("Update file hash matches reference hash.");
              return true;
            }

            _logger.Info("Update file hash doesn't match reference hash.");
          }
          catch (Exception e)
          {
            _logger.Error(e, "An error occurred while checking update file.");
          }
        else
          _logger.Info("Reference hash for update file doesn't exist.");
      }
      else
        _logger.Info("Update file doesn't exist.");

      return false;
    }

    /// <summary>
    /// Create array of allowed update channels for user.
    /// </summary>
    /// <param name="userChannelId">Current channel id from user or null if not exists.</param>
    /// <returns>Array of allowed update channels for user.</returns>
    private static IUpdateChannel[] GetAllowedChannels(string userChannelId)
    {
      var channels = new HashSet<IUpdateChannel>
      {
        new StableUpdateChannel(),
        new BetaUpdateChannel(),
        new DeveloperUpdateChannel(),
      };

      // Outside a Stable build, channels whose code level is Stable are removed unless that
      // channel is the user's current one, so a user already on it keeps it; with no stored
      // channel they are always removed.
      if (Global.CodeLevel != CodeLevel.Stable)
        channels.RemoveWhere(c => c.CodeLevel == CodeLevel.Stable && !c.Id.Equals(userChannelId));

      return channels.ToArray();
    }

    /// <summary>
    /// Raise an event about changes in the update status.
    /// </summary>
    private void OnUpdateStatusChanged() => UpdateStatusChanged?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// Raise an event about changes in the number of downloaded bytes.
    /// </summary>
    private void OnDownloadBytesChanged() => DownloadBytesChanged?.Invoke(this, EventArgs.Empty);

    #endregion

    #region Implementation of IUpdateService

    /// <summary>
    /// Event handler for <see cref="UpdateStatus"/>.
    /// </summary>
    public event EventHandler UpdateStatusChanged;

    /// <summary>
    /// Event handler for <see cref="DownloadedBytes"/>.
    /// </summary>
    public event EventHandler DownloadBytesChanged;

    /// <inheritdoc />
    public IUpdateChannel[] UpdateChannels { get; }

    /// <inheritdoc />
    public IUpdateChannel CurrentUpdateChannel =>
      UpdateChannels.FirstOrDefault(x =>
        string.IsNullOrEmpty(_settings.UpdateChannel) && Global.CodeLevel == x.CodeLevel
        ||
        !string.IsNullOrEmpty(_settings.UpdateChannel) && x.Id == _settings.UpdateChannel);


    /// <summary>
    /// The installer lives at this one path; the hash check, the downloader, RunUpdateInstaller and
    /// CleanUp all use it.
    /// </summary>
    private readonly string _updateFilePath = Path.Combine(Global.CommonAppDataFolderPath, "update.exe");
    private DateTime? _lastChecked;

    /// <inheritdoc />
    public DateTime? LastChecked
    {
      get
      {
        // The first read falls back to persistent storage; a failed read leaves null, which is not
        // cached, so the next read queries storage again.
        if (_lastChecked.HasValue)
          return _lastChecked.Value;
        var requestResult = _persistentService.GetValue<DateTime?>("update.lastChecked");
        _lastChecked = null;
        if (requestResult.IsSuccess)
          _lastChecked = requestResult.Value;
        return _lastChecked;
      }
      private set
      {
        // Storage is written only when the value differs.
        if (_lastChecked == value) return;
        _lastChecked = value;
        _persistentService.SetValue("update.lastChecked", value);
      }
    }

    private UpdateStatus _updateStatus;

    /// <inheritdoc />
    public UpdateStatus UpdateStatus
    {
      get => _updateStatus;
      set
      {
        if (_updateStatus == value)
          return;
        _updateStatus = value;
        OnUpdateStatusChanged();
        // Each status change sets the downloaded byte count back to zero, so progress starts fresh
        // for each stage.
        DownloadedBytes = 0;

        // The stored hash is what RunUpdateInstaller later reads back to verify the file, so
        // UpdateMetadata has to be set before this state is entered.
        if (_updateStatus == UpdateStatus.ReadyToInstall)
        {
          _logger.Info("Update is ready to install. Writing update file reference hash to persistent storage.");
          _persistentService.SetValue("update.hash", DataProtection.ProtectString(UpdateMetadata.Sha256));
        }
      }
    }

    /// <inheritdoc />
    public UpdateMetadata UpdateMetadata { get; private set; }

    /// <inheritdoc />
    public byte DownloadPercent { get; private set; }

    private long _downloadedBytes;

    /// <inheritdoc />
    public long DownloadedBytes
    {
      get => _downloadedBytes;
      private set
      {
        if (_downloadedBytes == value) return;
        _downloadedBytes = value;
        // Percent is bytes times 100 over the total size, truncated; for example 512 of 2048 bytes
        // gives 25.
        DownloadPercent = (byte)(_downloadedBytes * 100 / UpdateMetadata.Size);
        OnDownloadBytesChanged();
      }
    }

    /// <inheritdoc />
    public void CancelOperations() => _cts?.Cancel();

    private CancellationTokenSource _cts;

    /// <inheritdoc />
    public async Task CheckForUpdatesAsync()
    {
      // A check or download already in progress makes this call return without doing anything.
      if (UpdateStatus is UpdateStatus.CheckingForUpdate or UpdateStatus.DownloadingUpdate)
        return;

      // A new token source replaces the previous one, so CancelOperations affects only the latest
      // operation.
      _cts = new CancellationTokenSource();

      // Old metadata is cleared first and set again only when a newer release is found.
      UpdateMetadata = null;
      UpdateStatus = UpdateStatus.CheckingForUpdate;

      try
      {
        var updateMetadata = await CurrentUpdateChannel.GetUpdateMetadataAsync(_cts.Token).ConfigureAwait(false);
        LastChecked = DateTime.Now;
        // The full file version: the shortened "1.0" would count a release written "1.0.0" as newer.
        var file = Global.FileVersion;
        var version = new Version(file.FileMajorPart, file.FileMinorPart, file.FileBuildPart, file.FilePrivatePart);

        if (Version.Parse(updateMetadata.ReleaseInfo.Version) <= version)
        {
          UpdateStatus = UpdateStatus.UpToDate;
          return;
        }

        UpdateMetadata = updateMetadata;

        // An installer left from an earlier download whose hash matches the new release is reused
        // without downloading again.
        UpdateStatus = CheckUpdateFile(_updateFilePath, updateMetadata.Sha256)
          ? UpdateStatus.ReadyToInstall
          : UpdateStatus.UpdateAvailable;

        // With automatic updates on, the download starts in the same call; its status guard passes
        // because the status is now UpdateAvailable.
        if (_settings.UpdateAutomatically && UpdateStatus == UpdateStatus.UpdateAvailable)
          await DownloadUpdateAsync();
      }
      catch (OperationCanceledException)
      {
        // Cancelling a check deletes any stored hash and installer and goes back to NotChecked.
        CleanUp();
        UpdateStatus = UpdateStatus.NotChecked;
      }
      catch (Exception e)
      {
        _logger.Error(e, "An error occurred while checking for updates.");
        UpdateStatus = UpdateStatus.FailedToCheck;
      }
    }

    /// <inheritdoc />
    public async Task DownloadUpdateAsync()
    {
      if (UpdateStatus is UpdateStatus.CheckingForUpdate or UpdateStatus.DownloadingUpdate)
        return;

      _cts = new CancellationTokenSource();

      try
      {
        // Metadata comes only from a successful check; without it the general exception path sets
        // FailedToDownload.
        var uri = UpdateMetadata?.DownloadUri;

        if (uri is null)
          throw new Exception("Download URI is missing.");


        UpdateStatus = UpdateStatus.DownloadingUpdate;

        // Each progress report sets DownloadedBytes, which updates the percent and raises
        // DownloadBytesChanged.
        var progress = new SimpleProgress<long>(bytes => { DownloadedBytes = bytes; });
        // Nothing else creates the common app data folder the installer is written to.
        Directory.CreateDirectory(Path.GetDirectoryName(_updateFilePath));

        // A file URI is copied from its local path; any other URI is downloaded.
        if (uri.IsFile)
          await _downloader.CopyLocalFileAsync(uri.LocalPath, _updateFilePath, progress, _cts.Token)
            .ConfigureAwait(false);
        else
          await _downloader.DownloadFileAsync(uri, _updateFilePath, progress, false, _cts.Token).ConfigureAwait(false);

        UpdateStatus = UpdateStatus.ReadyToInstall;
      }
      catch (OperationCanceledException)
      {
        // A cancelled download removes the partial file and the stored hash and returns to
        // UpdateAvailable so it can be tried again.
        CleanUp();
        UpdateStatus = UpdateStatus.UpdateAvailable;
      }
      catch (Exception e)
      {
        _logger.Error(e, "An error occurred while downloading update.");
        UpdateStatus = UpdateStatus.FailedToDownload;
      }
    }

    /// <inheritdoc />
    public void RestartToInstallUpdate()
    {
      // Only acts in ReadyToInstall; a missing file or a failed restart is logged and sets
      // FailedToInstall.
      if (UpdateStatus != UpdateStatus.ReadyToInstall)
        return;

      try
      {
        if (!File.Exists(_updateFilePath))
          throw new Exception("Update file not found. Perhaps it was moved or deleted.");

        AppHelper.RestartApplication("update");
      }
      catch (Exception e)
      {
        _logger.Error(e, "Unable to start update installation.");
        UpdateStatus = UpdateStatus.FailedToInstall;
      }
    }

    /// <inheritdoc />
    public void RunUpdateInstaller()
    {
      // With no installer file present this does nothing.
      if (!File.Exists(_updateFilePath))
        return;

      _logger.Info("Getting update file reference hash from persistent storage.");
      var referenceHashResult = _persistentService.GetValue<string>("update.hash");
      // Without a stored hash the file cannot be verified, so it is deleted.
      if (!referenceHashResult.IsSuccess)
      {
        _logger.Info("Update file reference hash is not found.");
        CleanUp();
        return;
      }

      _logger.Info("Deleting update file reference hash from persistent storage.");
      // The hash is deleted before verification so it is used once; if the check then fails, the
      // method returns with the file left in place.
      _persistentService.DeleteValue("update.hash");

      _logger.Info("Checking for update file.");
      // The stored hash is unprotected before comparing, undoing the protection applied when
      // ReadyToInstall was set.
      if (!CheckUpdateFile(_updateFilePath, DataProtection.UnprotectString(referenceHashResult.Value)))
        return;

      _logger.Info("Executing update file.");
      try
      {
        Process.Start(_updateFilePath, "/SP- /silent");
      }
      catch (Exception e)
      {
        _logger.Error(e, "Unable to execute update file.");
        return;
      }

      _logger.Info("Terminating application.");
      // The application ends only after the installer has started; a start failure is logged and
      // the application keeps running.
      AppHelper.TerminateApplication(0);
    }

    /// <inheritdoc />
    public void CleanUp()
    {
      _logger.Info("Cleaning up.");
      // Each step checks that its target exists first, so this can run when nothing was
      // downloaded, and a failed file delete is logged rather than thrown.
      if (_persistentService.ContainsKey("update.hash"))
      {
        _logger.Info("Deleting update file reference hash from persistent storage.");
        _persistentService.DeleteValue("update.hash");
      }

      if (File.Exists(_updateFilePath))
      {
        _logger.Info("Deleting update file.");
        try
        {
          File.Delete(_updateFilePath);
        }
        catch (Exception e)
        {
          _logger.Error(e, "Unable to delete update file.");
        }
      }
    }

    #endregion

    #region Private Fields

    private readonly ILogger _logger;
    private readonly ISettingsService _settings;
    private readonly IPersistentService _persistentService;
    private readonly IDownloader _downloader;

    #endregion
  }
}
