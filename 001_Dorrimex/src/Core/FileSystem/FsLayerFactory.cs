/*
 * Builds the file system layer for a path. It upper-cases the drive letter, looks up a device ID
 * through WMI, chooses an explorer driver, and wraps them in a demo or a regular layer depending
 * on the startup arguments. The three drivers are created once in the constructor, and the same
 * instances are handed to every layer it builds. The explorer is the snapshot driver first, then
 * the NTFS driver under strict conditions, and otherwise the .NET driver.
 */
using System;
using System.IO;
using System.Management;
using Dorrimex.Core.FileSystem.Foundation;
using Dorrimex.Core.FileSystem.Ntfs;
using Dorrimex.Framework.Licensing;
using Dorrimex.Framework.Logging;
using Dorrimex.Services.Interfaces;

namespace Dorrimex.Core.FileSystem
{
    /// <exclude />
    internal class FsLayerFactory : IFsLayerFactory
    {
        private readonly ILogger _logger;
        private readonly ILicense _license;
        private readonly bool _isDemoMode;
        private readonly bool _useSnapshot;
        private readonly IFileSystemSnapshot _fileSystemSnapshot;
        private readonly ISettingsService _settingsService;
        private readonly DotNetDriver _dnDriver;
        private readonly NtfsDriver _ntfsDriver;
        private readonly SnapshotDriver _snapshotDriver;

        public FsLayerFactory(ILogger logger, IStartupArgs startupArgs, ILicense license, IFileSystemSnapshot fileSystemSnapshot, ISettingsService settingsService)
        {
            _logger = logger;
            _license = license;
            _fileSystemSnapshot = fileSystemSnapshot;
            _settingsService = settingsService;
            _isDemoMode = startupArgs.IsDemoMode;
            _useSnapshot = startupArgs.Snapshot;
            _dnDriver = new DotNetDriver(logger);
            _ntfsDriver = new NtfsDriver(logger);
            _snapshotDriver = new SnapshotDriver(fileSystemSnapshot);
        }

        public IFsLayer InitializeLayer(string path)
        {
            var (driveLetter, pathWithoutDriveLetter) = GetDriveLetterFromPath(path, out var isPathDriveLetter);
            // Falls back to "UNKNOWN" when the WMI lookup fails or finds nothing.
            var deviceId = TryGetDriveId(driveLetter, out var id) ? id : "UNKNOWN";
            // The letter is normalized before the explorer is chosen, so "c:\Data" reaches
            // GetExplorer as "C:\Data".
            driveLetter = driveLetter.ToUpper();
            path = driveLetter + pathWithoutDriveLetter;
            var explorer = GetExplorer(path);
            var enumerator = GetEnumerator(path);
            return _isDemoMode ? (IFsLayer)new FakedFsLayer(path, deviceId, driveLetter, explorer) : new FsLayer(path, deviceId, driveLetter, explorer, enumerator);
        }

        /// <summary>
        /// Splits at the first volume separator: "c:\Data" gives ("c:", "\Data") and "c:" gives
        /// ("c:", ""). A path with no colon, or one starting with a colon, throws.
        /// isPathDriveLetter is true when splitting on the directory separator leaves a single
        /// non-empty segment, so "c:\" is true and "c:\Data" is false.
        /// </summary>
        public static (string, string) GetDriveLetterFromPath(string path, out bool isPathDriveLetter)
        {
            var colonIndex = path.IndexOf(Path.VolumeSeparatorChar);
            if (colonIndex <= 0)
            {
                throw new Exception("Unable to get drive letter from \"" + path + "\".");
            }
            isPathDriveLetter = path.Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries).Length == 1;
            return (path.Substring(0, colonIndex + 1), (colonIndex < path.Length - 1 ? path.Substring(colonIndex + 1, path.Length - colonIndex - 1) : string.Empty));
        }

        private static string EscapeWql(string value)
        {
            // Escapes backslashes and single quotes for a WQL string literal. A null value stays
            // null.
            return value?.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Walks two WMI associations, logical disk to partition and then partition to disk drive,
        /// and returns the DeviceID of the first disk drive found. Any exception is logged as a
        /// warning and yields false with an empty ID.
        /// </summary>
        private bool TryGetDriveId(string driveLetter, out string driveId)
        {
            driveId = string.Empty;
            try
            {
                using var logDiskSearcher = new ManagementObjectSearcher(
                    "ASSOCIATORS OF {Win32_LogicalDisk.DeviceID='" + EscapeWql(driveLetter) +
                    "'} WHERE AssocClass = Win32_LogicalDiskToPartition");
                using var logDisks = logDiskSearcher.Get();
                foreach (ManagementObject logDisk in logDisks)
                {
                    using var partitionSearcher = new ManagementObjectSearcher(
                        "ASSOCIATORS OF {Win32_DiskPartition.DeviceID='" + EscapeWql(logDisk["DeviceID"]?.ToString()) +
                        "'} WHERE AssocClass = Win32_DiskDriveToDiskPartition");
                    using var partitions = partitionSearcher.Get();
                    foreach (ManagementObject partition in partitions)
                    {
                        driveId = partition["DeviceID"].ToString();
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Warn(e, "Unable to get device id for \"" + driveLetter + "\".");
            }
            return false;
        }

        private IFsEnumerator GetEnumerator(string path)
        {
            return null;
        }

        private IFsExplorer GetExplorer(string path)
        {
            if (_useSnapshot && _fileSystemSnapshot.IsSnapshot(path))
            {
                return _snapshotDriver;
            }
            var (driveLetter, _) = GetDriveLetterFromPath(path, out var isPathDriveLetter);
            // The NTFS driver needs all four conditions: the Advanced edition, the ColUseMft
            // setting, the driver being available for the drive, and a path that is only a drive
            // root.
            return (_license.ProductEdition == ProductEdition.Advanced) && _settingsService.ColUseMft && _ntfsDriver.IsAvailable(driveLetter) && isPathDriveLetter
                ? (IFsExplorer)_ntfsDriver
                : _dnDriver;
        }
    }
}
