/*
 * Represents one file for display, taking its name, path, folder, size, dates and extension from a
 * FileInfo once in the constructor. These values are a snapshot and are not read again later. Type
 * and icon start empty and are filled on demand by GetTypeInfo and ExtractAssignedIcon, which
 * query the shell under a shared lock so that each is fetched at most once per file. Exists
 * refreshes the FileInfo and marks a vanished file in place. Percent is set from outside, by a
 * parent DataDirectory, or by the capacity method here.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Dorrimex.Framework;
using Dorrimex.Framework.FileSystem;
using Dorrimex.Properties;
using Caliburn.Micro;

namespace Dorrimex.Core
{
    internal sealed class DataElement : PropertyChangedBase, IDataElement, IPathElement
    {
        #region Private Fields

        private string _name;
        private ImageSource _icon;
        private string _type;
        private bool _isSelected;
        private int _percent;
        private bool _isChecked;
        /// <summary>
        /// Guards the lazy type and icon lookups, so concurrent callers do not query the shell
        /// twice for the same file.
        /// </summary>
        private readonly object _syncRoot = new object();
        private bool _isCheckable = true;

        #endregion Private Fields

        #region Constructors

        public DataElement(FileInfo fileInfo)
        {
            // All values below come from the FileInfo as it is now; later changes to the file on
            // disk do not reach them, except through Exists.
            this.FileInfo     = fileInfo;
            this.Name         = fileInfo.Name;
            this.FullName     = fileInfo.FullName;
            this.Location     = fileInfo.DirectoryName;
            this.Size         = fileInfo.Length;
            this.DateCreated  = fileInfo.CreationTime;
            this.DateModified = fileInfo.LastWriteTime;
            this.Extension    = fileInfo.Extension;

            // FormattedSize is computed once here, since Size never changes after construction.
            this.FormattedSize = this.Size.ToFileSize();
        }

        public DataDirectory ParentDirectory { get; set; }

        public FileInfo FileInfo { get; private set; }

        public string Extension { get; }

        #endregion Constructors

        #region Public Properties

        public string Name
        {
            get
                {
                    return this._name;
                }
            private set
            {
                if (value == this._name)
                    return;
                this._name = value;
                this.NotifyOfPropertyChange();
            }
        }

        public DateTime DateCreated { get; private set; }

        public DateTime DateModified { get; private set; }

        public ImageSource Icon
        {
            get { return this._icon; }
            private set
            {
                if (Equals(value, this._icon))
                    return;
                this._icon = value;
                this.NotifyOfPropertyChange();
            }
        }

        public string Type
        {
            get
                {
                    return this._type;
                }
            private set
            {
                if (value == this._type)
                    return;
                this._type = value;
                this.NotifyOfPropertyChange();
            }
        }

        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                if (value.Equals(this._isSelected))
                    return;
                this._isSelected = value;
                this.NotifyOfPropertyChange();
            }
        }

        public bool IsChecked
        {
            get { return this._isChecked; }
            set
            {
                if (value == this._isChecked)
                    return;
                this._isChecked = value;
                this.NotifyOfPropertyChange();
            }
        }

        public bool IsCheckable
        {
            get { return this._isCheckable; }
            set
            {
                if (value == this._isCheckable)
                    return;
                this._isCheckable = value;
                this.NotifyOfPropertyChange();
            }
        }

        public string FullName { get; private set; }

        public string Location { get; private set; }

        public long Size { get; private set; }

        public string FormattedSize { get; private set; }

        public int Percent
        {
            get
                { return this._percent; }
            set
            {
                if (value.Equals(this._percent))
                    return;
                this._percent = value;
                this.NotifyOfPropertyChange();
            }
        }

        public bool Exists
        {
            get
                {
                    // Refresh rereads the file state because FileInfo caches it. A missing file
                    // gets the not-found text as its Name and the warning icon, and both stay
                    // afterwards.
                    this.FileInfo.Refresh();
                    var exists = this.FileInfo.Exists;
                    if (!exists)
                    {
                        this.Name = Resources.Fs_FileNotFound;
                        this.Icon = IconHelper.ConvertIconToImageSource(System.Drawing.SystemIcons.Exclamation);
                    }
                    return exists;
                }
        }

        /// <summary>
        /// Root of the containing folder's path, such as C:\ for a file under C:\Data.
        /// </summary>
        public string DriveName => Path.GetPathRoot(Location);

        #endregion Public Properties



        #region Public Methods

        /// <summary>
        /// Sets Percent to this file's share of its whole drive's capacity. The drive is found by
        /// matching the path root against each drive's name, and with no match Percent is left
        /// unchanged. Integer division truncates: 1,500 bytes on a 100,000-byte drive gives 150,000
        /// / 100,000 = 1.
        /// </summary>
        public void GetRelativeToOverallCapacityPercent()
        {
            var driveLetter = Path.GetPathRoot(this.FullName);
            var di = DriveInfo.GetDrives().FirstOrDefault(x => x.Name == driveLetter);
            if (di == null)
                return;

            this.Percent = (int)(this.Size * 100 / di.TotalSize);
        }

        public void GetTypeInfo()
        {
            lock (this._syncRoot)
            {
                // Only an empty type triggers the shell query, so repeated calls are cheap; the
                // unknown-type text is passed as the fallback.
                if (string.IsNullOrEmpty(this.Type))
                    this.Type = FileSystemHelper.GetShellFileType(this.FullName, Resources.Fs_FileType_Unknown);
            }
        }

        public void ExtractAssignedIcon()
        {
            lock (this._syncRoot)
            {
                // Only a missing icon is fetched. A failed fetch is swallowed and leaves Icon
                // null, so a later call tries again.
                if (ReferenceEquals(this.Icon, null))
                    try
                    {
                        this.Icon = IconHelper.ConvertIconToImageSource(ShellIcon.GetSmallIcon(this.FullName));
                    }
                    catch
                    {
                    }
            }
        }

        public override string ToString()
        {
            return this.FullName;
        }
        #endregion Public Methods
    }
}
