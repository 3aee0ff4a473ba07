/*
 * Describes a folder in the element tree. It always reports IsDir, keeps its children and
 * exclusions in lists the caller fills, and recomputes folder sizes from file sizes on request. A
 * path that is a bare drive root is marked as a drive and takes the drive's display name, shell
 * icon and type instead of the folder type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dorrimex.Enums;
using Dorrimex.Framework;
using Dorrimex.Framework.FileSystem;
using Dorrimex.Properties;

namespace Dorrimex.Core
{
    internal class DirectoryElement : ElementBase
    {
        private DuplicateAccuracy _accuracy;

        public DirectoryElement(string fullName, FileAttributes fileAttributes,
                                long size, DateTime dateCreated,
                                DateTime dateModified, ElementBase parent)
            : base(fullName, fileAttributes, size, dateCreated, dateModified, parent)
        {
            this.Type = Resources.Fs_FileType_Folder;
            this.ChildElements = new List<ElementBase>();
            this.Exclusions    = new List<Exclusion>();

            // Drive detection runs on the raw path, so C:\ is a drive but C:\Data is not.
            this.IsDrive = IsLogicalDrive(fullName);

            if (this.IsDrive)
                this.SetDriveLook(fullName);
        }

        /// <summary>
        /// Kept out of the constructor, so that folders can be made where the shell's icon and
        /// image libraries cannot be loaded; only drives need them.
        /// </summary>
        private void SetDriveLook(string fullName)
        {
            this.Name = DiskElement.GetDisplayName(new DriveInfo(fullName), out var sfi);

            // Without shell info the drive keeps its display name but stays with the folder type
            // and no icon.
            if (sfi == null)
                return;

            this.Icon = IconHelper.ConvertIconToImageSource(sfi.Icon);
            this.Type = sfi.Type;
        }

        /// <summary>
        /// Accepts only a letter, a colon and a trailing separator. C:\ passes because the
        /// separator at index 2 gives 2 + 1, which equals the length 3. C: fails because no
        /// separator gives -1 + 1 = 0. Anything longer than three characters fails at once.
        /// </summary>
        private static bool IsLogicalDrive(string path)
        {
            if (path.Length > 3 || path.Length <= 0)
                return false;

            //1st symbol should be letter
            if (!char.IsLetter(path[0]))
                return false;

            //2nd symbol should be ':'
            if (path.IndexOf(Path.VolumeSeparatorChar) <= 0)
                return false;

            //3rd symbol should be '\' or '/'
            return path.IndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) + 1 == path.Length;
        }

        public override bool IsDir
        {
            get { return true; }
        }

        public bool IsDrive { get; }

        public List<ElementBase> ChildElements { get; }

        public List<Exclusion> Exclusions { get; }

        public override DuplicateAccuracy Accuracy
        {
            get { return this._accuracy; }
            set
            {
                if (value == this._accuracy) return;
                this._accuracy = value;
                this.NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Builds a placeholder with zero size, both timestamps set to now and no parent; a drive
        /// root still gets the drive look.
        /// </summary>
        public static DirectoryElement Dummy(string fullName)
        {
            return new DirectoryElement(fullName, FileAttributes.Directory, 0, DateTime.Now, DateTime.Now, null);
        }

        public void RecountSizeDown()
        {
            RefreshSizeDownInternal(this);
        }

        /// <summary>
        /// Walks the tree post-order: nested folders are totalled and stored first, then added to
        /// their parent, and a folder's old Size is ignored. Example: a file of 10 and a subfolder
        /// holding 5 and 7 store 12 in the subfolder and 22 here.
        /// </summary>
        private static long RefreshSizeDownInternal(DirectoryElement dir)
        {
            long size = 0;

            foreach (var child in dir.ChildElements)
            {
                if (!child.IsDir)
                {
                    size += child.Size;
                }
                else
                {
                    size += RefreshSizeDownInternal(child as DirectoryElement);
                }
            }
            dir.Size = size;

            return size;
        }
    }
}
