/*
 * Wraps one ready drive, or several drives shown as a single entry, as a bindable item with a
 * display name and space totals. GetDisks builds one element per ready drive through the
 * single-drive constructor. The array constructor joins each drive's display name with two spaces,
 * and TotalSpace and FreeSpace sum over every wrapped drive. DriveInfo, RootPath and FileSystem
 * give real values only when exactly one drive is wrapped, and fall back to null or Resources.Na
 * otherwise. Refresh re-raises the property notifications and then fires Refreshed on the UI
 * thread.
 */
using System;
using System.IO;
using System.Linq;
using Dorrimex.Framework.FileSystem;
using Dorrimex.Properties;
using Caliburn.Micro;
using JetBrains.Annotations;

namespace Dorrimex.Core
{
  internal sealed class DiskElement : PropertyChangedBase
  {
    // ====================================================== //
    #region Events

    public event EventHandler Refreshed;

    #endregion
    // ====================================================== //
    #region Construction

    public DiskElement([NotNull] DriveInfo driveInfo)
    {
      _drives = new[] { driveInfo };
      Name = GetDisplayName(driveInfo, out _);
    }

    /// <summary>
    /// Name is fixed here from all drives, e.g. two drives named "Data (C:)" and "Backup (D:)" give
    /// "Data (C:)  Backup (D:)".
    /// </summary>
    public DiskElement([NotNull] DriveInfo[] drives)
    {
      _drives = drives;
      Name = string.Join("  ", drives.Select(d => GetDisplayName(d, out _)));
    }

    [NotNull]
    public static DiskElement[] GetDisks()
    {
      // Drives whose IsReady is false, such as an empty optical drive, are skipped, so reading
      // their sizes is never attempted.
      return DriveInfo.GetDrives().Where(x => x.IsReady).Select(x => new DiskElement(x)).ToArray();
    }

    #endregion
    // ====================================================== //
    #region Properties

    private readonly DriveInfo[] _drives;
    private string _name;

    [NotNull]
    public string Name
    {
      get => _name;
      private set
      {
        if (value == _name) return;
        _name = value;
        NotifyOfPropertyChange();
      }
    }

    public long TotalSpace => _drives.Sum(d => d.TotalSize);

    /// <summary>
    /// UsedSpaceOffset is taken from the summed free space, e.g. 100 GB free with a 5 GB offset
    /// reports 95 GB.
    /// </summary>
    public long FreeSpace => _drives.Sum(d => d.TotalFreeSpace) - UsedSpaceOffset;

    public long UsedSpaceOffset { [UsedImplicitly] get; set; }

    [CanBeNull]
    public DriveInfo DriveInfo => _drives.Length == 1 ? _drives[0] : null;

    [NotNull]
    public string RootPath => _drives.Length == 1 ? _drives[0].RootDirectory.FullName : Resources.Na;

    [NotNull]
    public string FileSystem => _drives.Length == 1 && !string.IsNullOrEmpty(_drives[0].DriveFormat)
      ? _drives[0].DriveFormat
      : Resources.Na;

    #endregion
    // ====================================================== //
    #region Methods

    [NotNull]
    public static string GetDisplayName([NotNull] DriveInfo driveInfo, out ShellFileInfo shellFi)
    {
      shellFi = null;
      // Strips the trailing backslash from the root name, so "C:\" becomes "C:".
      var driveLetter = driveInfo.Name.TrimEnd('\\');

      try
      {
        shellFi = Shell.GetSFI(driveInfo.RootDirectory.Name, true);
        // An empty volume label falls back to the shell type text, giving for example "Local Disk
        // (C:)", while a label gives "Data (C:)".
        return (!string.IsNullOrEmpty(driveInfo.VolumeLabel) ? driveInfo.VolumeLabel : shellFi.Type) + " (" + driveLetter + ")";
      }
      catch
      {
        // Any failure while asking the shell or reading the label leaves just the bare letter,
        // e.g. "C:".
        return driveLetter;
      }
    }

    public override void Refresh()
    {
      base.Refresh();
      // The base call notifies every property first, so Refreshed subscribers read already-updated
      // values.
      OnUIThread(OnRefreshed);
    }

    public override string ToString()
    {
      return Name;
    }

    #endregion
    // ====================================================== //
    #region Event raising

    private void OnRefreshed()
    {
      Refreshed?.Invoke(this, EventArgs.Empty);
    }

    #endregion
  }
}
