/*
 * Models a directory as a tree node that holds its files as DataElement items and its
 * subdirectories as further DataDirectory nodes, and the caller fills both lists. CalculateSize
 * walks the tree bottom-up, storing each directory's total and giving every direct child a rounded
 * share of its parent as Percent. ChangeSize later shifts one total by a delta and recomputes the
 * shares under it. Size stays 0 until one of these runs, so the shares mean nothing before that.
 * GetDataElements flattens all files of the subtree into one list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows.Media;
using Dorrimex.Framework;
using Dorrimex.Framework.FileSystem;
using Dorrimex.Properties;
using Caliburn.Micro;

namespace Dorrimex.Core
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
        Justification = "Не требует вмешательства.")]
    internal sealed class DataDirectory : PropertyChangedBase, IDataElement, IPathElement
    {
        /// <summary>
        /// Holds the total written by CalculateSize or ChangeSize; Size only reads it, and nothing
        /// else writes it.
        /// </summary>
        private long        _size;
        private int         _percent;
        private ImageSource _icon;
        private string      _type;

        public DataDirectory(string path)
        {
            // Name is the text after the last separator: C:\Data\Photos gives Photos, a path with
            // no separator gives the whole path, and one ending in a separator gives an empty
            // name.
            var lastSlash = path.LastIndexOf(Path.DirectorySeparatorChar);
            this.Name     = path.Substring(lastSlash + 1, path.Length - (lastSlash + 1));
            this.FullName = path;

            this.DataElements   = new List<DataElement>();
            this.DataDirectories = new List<DataDirectory>();

            this.Type = Resources.Fs_FileType_Folder;

            // A failed shell icon lookup is swallowed, which leaves Icon null instead of stopping
            // the directory from being built.
            try
            {
                this.Icon = IconHelper.ConvertIconToImageSource(ShellIcon.GetSmallFolderIcon());
                // Freezing makes the WPF image read-only, so it can be shared across threads.
                this.Icon.Freeze();
            }
            catch
            {
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public string Extension => null;

        public DataDirectory ParentDirectory { get; set; }

        public List<DataElement> DataElements { get; set; }

        public List<DataDirectory> DataDirectories { get; set; }

        public string Location => Resources.Fs_Undefined;

        public DateTime DateCreated { get; private set; }

        public long Size => this._size;

        public string FormattedSize
        {
            get
            { return this.Size.ToFileSize(); }
        }

        public bool Exists
        {
            get
            {
                var exists = Directory.Exists(this.FullName);
                // Reading Exists has a side effect: a missing directory is renamed to the
                // not-found text and shown with the warning icon, and both stay even if the folder
                // comes back.
                if (!exists)
                {
                    this.Name = Resources.Fs_FolderNotFound;
                    this.Icon = IconHelper.ConvertIconToImageSource(System.Drawing.SystemIcons.Exclamation);
                }
                return exists;
            }
        }

        public string Type
        {
            get
            {
                return this._type;
            }
            set
            {
                if (value == this._type)
                    return;
                this._type = value;
                this.NotifyOfPropertyChange();
            }
        }

        public string FullName { get; private set; }

        public string Name { get; private set; }

        public ImageSource Icon
        {
            get { return this._icon; }
            set
            {
                if (Equals(value, this._icon))
                    return;
                this._icon = value;
                this.NotifyOfPropertyChange();
            }
        }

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

        /// <summary>
        /// Collects every file of this directory and of all nested ones, depth first: this
        /// directory's files come first, then each subdirectory's files in list order.
        /// </summary>
        public IEnumerable<DataElement> GetDataElements()
        {
            var hf = new List<DataElement>();
            this.GetDataElementsInternal(hf, this);

            return hf;
        }

        private void GetDataElementsInternal(List<DataElement> list, DataDirectory directory)
        {
            list.AddRange(directory.DataElements);

            foreach (var dir in directory.DataDirectories)
            {
                this.GetDataElementsInternal(list, dir);
            }
        }

        public long CalculateSize()
        {
            // Totals are built recursively, and each subdirectory computes and stores its own size
            // first, so the Size read for the shares below is already current. Example: files of
            // 100 and 200 bytes plus a subfolder of 700 give 1000.
            this._size = this.DataElements.Sum(de => de.Size) + this.DataDirectories.Sum(dd => dd.CalculateSize());

            // Shares use decimal and Math.Round, which rounds halves to even, so they need not add
            // up to 100. In the example the 100-byte file gets 10 and the subfolder 70. A zero
            // total gives 0 everywhere instead of dividing by zero.
            foreach (var dataElement in this.DataElements)
                dataElement.Percent = this._size != 0
                                          ? (int)Math.Round((decimal)dataElement.Size / this._size * 100)
                                          : 0;

            foreach (var dataDirectory in this.DataDirectories)
                dataDirectory.Percent = this._size != 0
                                            ? (int)Math.Round((decimal)dataDirectory.Size / this._size * 100)
                                            : 0;

            return this._size;
        }

        /// <summary>
        /// Adds a signed delta to this directory's stored total only, without recounting children
        /// or touching the parent, then recomputes the children's shares against the new total.
        /// </summary>
        public void ChangeSize(long diffSize)
        {
            this._size += diffSize;

            foreach (var dataElement in this.DataElements)
                dataElement.Percent = this._size != 0
                                          ? (int)Math.Round((decimal)dataElement.Size / this._size * 100)
                                          : 0;

            foreach (var dataDirectory in this.DataDirectories)
                dataDirectory.Percent = this._size != 0
                                            ? (int)Math.Round((decimal)dataDirectory.Size / this._size * 100)
                                            : 0;
            // Size and FormattedSize are computed properties, so their change notifications are
            // raised here by name.
            this.NotifyOfPropertyChange("Size");
            this.NotifyOfPropertyChange("FormattedSize");
        }

        /// <summary>
        /// This method and ExtractAssignedIcon are empty because a directory's type and icon are
        /// set in the constructor.
        /// </summary>
        public void GetTypeInfo()
        {
        }

        public void ExtractAssignedIcon()
        {
        }

       public override string ToString()
        {
            return this.FullName;
        }
    }
}
