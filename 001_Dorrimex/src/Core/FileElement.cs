/*
 * Represents a scanned file: it adds the extension and lists for the file's duplicates and the
 * duplicate groups it belongs to on top of the common element data. Dummy builds a parentless
 * placeholder file with an optional size and icon.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using Caliburn.Micro;
using JetBrains.Annotations;

namespace Dorrimex.Core
{
  internal class FileElement : ElementBase
  {
    // ====================================================== //
    #region Construction

    public FileElement([NotNull] string fullName, FileAttributes fileAttributes, long size, DateTime dateCreated,
      DateTime dateModified, [CanBeNull] ElementBase parent)
      : base(fullName, fileAttributes, size, dateCreated, dateModified, parent)
    {
      // Path.GetExtension keeps the dot, e.g. "a.txt" gives ".txt", and a name without an
      // extension gives an empty string.
      Extension = Path.GetExtension(fullName);
      // Both lists start empty and are filled elsewhere, never replaced, since the properties are
      // get-only.
      Duplicates = new List<FileElement>();
      DuplicateGroups = new List<DuplicatesGroupBase>();
    }

    #endregion
    // ====================================================== //
    #region Properties

    public override bool IsDir => false;

    private string _extension;

    [NotNull]
    public string Extension
    {
      get => _extension;
      private set
      {
        if (value == _extension) return;
        _extension = value;
        NotifyOfPropertyChange();
      }
    }

    [NotNull]
    public List<FileElement> Duplicates { get; }

    [NotNull]
    public List<DuplicatesGroupBase> DuplicateGroups { get; }

    #endregion
    // ====================================================== //
    #region Factory methods

    public static FileElement Dummy(string fullName, long size = 0, ImageSource icon = null)
    {
      // Both dates are set to the current local time and there is no parent.
      return new FileElement(fullName, FileAttributes.Normal, size, DateTime.Now, DateTime.Now, null)
        { Icon = icon };
    }

    #endregion
  }
}
