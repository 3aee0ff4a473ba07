/*
 * Base for scanned file-system entries: it splits a full path into name, folder and drive, and
 * keeps dates, size, selection and check state as bindable properties. CheckExistence looks at the
 * disk again and swaps the icon to a system exclamation mark while the entry is missing, restoring
 * the cached icon when it reappears. RefreshPercents recomputes the item's share of the scan, its
 * drive, the computer and its parent directory from a SizeSummary. Subclasses decide through IsDir
 * whether a directory or a file is checked on disk.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Media;
using Dorrimex.Framework;
using Dorrimex.Properties;
using Caliburn.Micro;
using JetBrains.Annotations;
using SD = System.Drawing;

namespace Dorrimex.Core
{
  [SuppressMessage("ReSharper", "ArgumentsStyleLiteral")]
  internal abstract class ElementBase : DuplicableItem
  {
    // ====================================================== //
    #region Construction

    [SuppressMessage("ReSharper", "ConditionIsAlwaysTrueOrFalse")]
    protected ElementBase([NotNull] string fullName, FileAttributes fileAttributes, long size, DateTime dateCreated,
      DateTime dateModified, [CanBeNull] ElementBase parent)
    {
      Parent = parent;
      Origin = null;
      Links = new List<Link>(0);
      FullName = fullName;
      // For "C:\Data\a.txt" this gives Name "a.txt", Location "C:\Data" and Drive "C:\"; Drive is
      // later the key looked up in SizeSummary.Drives.
      Name = Path.GetFileName(fullName);
      Location = Path.GetDirectoryName(fullName);
      Drive = Path.GetPathRoot(fullName);
      DateCreated = dateCreated;
      DateModified = dateModified;
      Size = size;
      SizePercent = new SizePercent();
    }

    #endregion
    // ====================================================== //
    #region Properties

    [CanBeNull]
    public ElementBase Parent { get; }

    public abstract bool IsDir { get; }

    public bool IsLink => Origin != null;

    [CanBeNull]
    public Link Origin { get; }

    [NotNull]
    public List<Link> Links { get; }

    private string _fullName;

    [NotNull]
    public string FullName
    {
      get => _fullName;
      private set
      {
        if (value == _fullName) return;
        _fullName = value;
        NotifyOfPropertyChange();
      }
    }

    private string _location;

    [NotNull]
    public string Location
    {
      get => _location;
      private set
      {
        if (value == _location) return;
        _location = value;
        NotifyOfPropertyChange();
      }
    }

    private string _drive;

    [NotNull]
    public string Drive
    {
      get => _drive;
      private set
      {
        if (value == _drive) return;
        _drive = value;
        NotifyOfPropertyChange();
      }
    }

    private DateTime _dateCreated;

    public DateTime DateCreated
    {
      get => _dateCreated;
      private set
      {
        if (value == _dateCreated) return;
        _dateCreated = value;
        NotifyOfPropertyChange();
      }
    }

    private DateTime _dateModified;

    public DateTime DateModified
    {
      get => _dateModified;
      private set
      {
        if (value == _dateModified) return;
        _dateModified = value;
        NotifyOfPropertyChange();
      }
    }

    private ImageSource _cachedIco;
    /// <summary>
    /// Starts true, so CheckExistence changes the icon only once an element is first found missing.
    /// </summary>
    private bool _exists = true;

    public bool Exists
    {
      get => _exists;
      private set
      {
        if (value.Equals(_exists)) return;
        _exists = value;
        NotifyOfPropertyChange();
      }
    }

    private bool _isSelected;

    public bool IsSelected
    {
      get => _isSelected;
      set
      {
        if (value.Equals(_isSelected)) return;
        _isSelected = value;
        NotifyOfPropertyChange();
      }
    }

    private bool _isChecked;

    public bool IsChecked
    {
      get => _isChecked;
      set
      {
        if (value == _isChecked) return;
        _isChecked = value;
        NotifyOfPropertyChange();
      }
    }

    private bool _isCheckable = true;

    public bool IsCheckable
    {
      get => _isCheckable;
      set
      {
        if (value == _isCheckable) return;
        _isCheckable = value;
        NotifyOfPropertyChange();
      }
    }

    #endregion
    // ====================================================== //
    #region Methods

    public override string ToString()
    {
      return FullName;
    }

    public bool CheckExistence()
    {
      // && binds tighter than ||, so a directory is checked with Directory.Exists and a file with
      // File.Exists, never the other.
      var exists = IsDir && Directory.Exists(FullName) || !IsDir && File.Exists(FullName);
      // When the state hasn't changed the icon is left alone, so repeated calls do no icon work.
      if (Exists == exists) return Exists;
      Exists = exists;

      // The ?? keeps the first cached icon, so going missing a second time doesn't cache the
      // exclamation icon in place of the real one; when the element exists again the cached icon
      // is put back.
      if (!Exists)
      {
        _cachedIco = _cachedIco ?? Icon.CloneCurrentValue();
        Icon = SD.SystemIcons.Exclamation.ConvertIconToImageSource();
      }
      else
        Icon = _cachedIco;

      return Exists;
    }

    public void RefreshPercents(SizeSummary sizeSummary)
    {
      SizePercent.Scan = SizePercent.GetPercent(Size, sizeSummary.ScanSession);
      // A drive absent from the summary passes -1 as the total.
      SizePercent.Drive = SizePercent.GetPercent(Size, sizeSummary.Drives.TryGetValue(Drive, out var value) ? value : -1);
      SizePercent.Computer = SizePercent.GetPercent(Size, sizeSummary.Computer);
      // The directory share uses the parent's size, or the whole scan session for an element with
      // no parent.
      SizePercent.Directory = SizePercent.GetPercentOfDirectory(Size, Parent?.Size ?? sizeSummary.ScanSession);
    }

    #endregion
  }
}
