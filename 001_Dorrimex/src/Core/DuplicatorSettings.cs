/*
 * Holds the options for a duplicate search: three match-by switches, two size-filter switches and
 * their two thresholds, each raising a change notification when set. The numeric thresholds also
 * have string properties for text binding, which ignore input that doesn't parse as an unsigned
 * 32-bit number. Two instances are equal when all seven fields match, and the hash mixes the same
 * seven fields, so equal settings hash alike. Clone builds a fresh instance from the fields.
 */
using System;
using Caliburn.Micro;
using JetBrains.Annotations;

namespace Dorrimex.Core
{
  internal sealed class DuplicatorSettings : PropertyChangedBase, IEquatable<DuplicatorSettings>
  {
    // ====================================================== //
    #region Implementation of IEquatable<DuplicatorSettings>

    public bool Equals(DuplicatorSettings other)
    {
      if (other == null) return false;
      if (ReferenceEquals(this, other)) return true;
      // Compares every backing field; any field added later must be added here and in GetHashCode
      // to keep equality and hashing consistent.
      return
        _matchByName == other._matchByName && _matchByModifiedDate == other._matchByModifiedDate &&
        _matchByContent == other._matchByContent && _ignoreFileSizeUnder == other._ignoreFileSizeUnder &&
        _ignoreFileSizeOver == other._ignoreFileSizeOver && _fileSizeUnder == other._fileSizeUnder &&
        _fileSizeOver == other._fileSizeOver;
    }

    #endregion
    // ====================================================== //
    #region Overrides of Object

    public override bool Equals(object obj)
    {
      // The type test below also rejects null, so this check only returns early.
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is DuplicatorSettings s && Equals(s);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // Each step multiplies the running hash by the prime 397 and XORs the next field, so the
        // same flags in a different field give a different hash.
        var hashCode = _matchByName.GetHashCode();
        hashCode = (hashCode * 397) ^ _matchByModifiedDate.GetHashCode();
        hashCode = (hashCode * 397) ^ _matchByContent.GetHashCode();
        hashCode = (hashCode * 397) ^ _ignoreFileSizeUnder.GetHashCode();
        hashCode = (hashCode * 397) ^ _ignoreFileSizeOver.GetHashCode();
        // The unchecked block lets a threshold above int.MaxValue wrap to a negative int instead
        // of throwing, e.g. uint.MaxValue becomes -1.
        hashCode = (hashCode * 397) ^ (int)_fileSizeUnder;
        hashCode = (hashCode * 397) ^ (int)_fileSizeOver;
        return hashCode;
      }
    }

    #endregion
    // ====================================================== //
    #region Fields

    private bool _matchByName;
    private bool _matchByModifiedDate;
    private bool _matchByContent;
    private bool _ignoreFileSizeUnder;
    private bool _ignoreFileSizeOver;
    private uint _fileSizeUnder;
    private uint _fileSizeOver;

    #endregion
    // ====================================================== //
    #region Properties

    [PublicAPI]
    public bool MatchByName
    {
      get => _matchByName;
      set
      {
        if (value == _matchByName) return;
        _matchByName = value;
        NotifyOfPropertyChange();
      }
    }

    [PublicAPI]
    public bool MatchByModifiedDate
    {
      get => _matchByModifiedDate;
      set
      {
        if (value == _matchByModifiedDate) return;
        _matchByModifiedDate = value;
        NotifyOfPropertyChange();
      }
    }

    [PublicAPI]
    public bool MatchByContent
    {
      get => _matchByContent;
      set
      {
        if (value == _matchByContent) return;
        _matchByContent = value;
        NotifyOfPropertyChange();
      }
    }

    [PublicAPI]
    public bool IgnoreFileSizeUnder
    {
      get => _ignoreFileSizeUnder;
      set
      {
        if (value == _ignoreFileSizeUnder) return;
        _ignoreFileSizeUnder = value;
        NotifyOfPropertyChange();
      }
    }

    [PublicAPI]
    public bool IgnoreFileSizeOver
    {
      get => _ignoreFileSizeOver;
      set
      {
        if (value == _ignoreFileSizeOver) return;
        _ignoreFileSizeOver = value;
        NotifyOfPropertyChange();
      }
    }

    [PublicAPI]
    public uint FileSizeUnder
    {
      get => _fileSizeUnder;
      set
      {
        if (value == _fileSizeUnder) return;
        _fileSizeUnder = value;
        NotifyOfPropertyChange();
      }
    }

    [PublicAPI]
    public string FileSizeUnderString
    {
      get => FileSizeUnder.ToString();
      set
      {
        // Text that doesn't parse as a uint, such as "abc", "-1" or a number above uint.MaxValue,
        // and text equal to the current value are ignored. Otherwise, e.g. "1024" when the value
        // is 0, FileSizeUnder raises its own notification and this setter then raises one for
        // FileSizeUnderString.
        if (!uint.TryParse(value, out var u32) || u32 == FileSizeUnder) return;
        FileSizeUnder = u32;
        NotifyOfPropertyChange();
      }
    }

    [PublicAPI]
    public uint FileSizeOver
    {
      get => _fileSizeOver;
      set
      {
        if (value == _fileSizeOver) return;
        _fileSizeOver = value;
        NotifyOfPropertyChange();
      }
    }

    [PublicAPI]
    public string FileSizeOverString
    {
      get => FileSizeOver.ToString();
      set
      {
        // Same rule as FileSizeUnderString: only a parsable, different value is stored, and both
        // property names are notified.
        if (!uint.TryParse(value, out var u32) || u32 == FileSizeOver) return;
        FileSizeOver = u32;
        NotifyOfPropertyChange();
      }
    }

    #endregion
    // ====================================================== //
    #region Construction

    public DuplicatorSettings(bool matchByName, bool matchByModifiedDate, bool matchByContent, bool ignoreFileSizeUnder,
      bool ignoreFileSizeOver, uint fileSizeUnder, uint fileSizeOver)
    {
      // Goes through the property setters, so each non-default value raises a notification, though
      // a new object has no subscribers yet.
      MatchByName = matchByName;
      MatchByModifiedDate = matchByModifiedDate;
      MatchByContent = matchByContent;
      IgnoreFileSizeUnder = ignoreFileSizeUnder;
      IgnoreFileSizeOver = ignoreFileSizeOver;
      FileSizeUnder = fileSizeUnder;
      FileSizeOver = fileSizeOver;
    }

    [NotNull]
    public DuplicatorSettings Clone()
    {
      // Built anew rather than copied member by member, so the original's PropertyChanged
      // subscribers are not carried over to the copy.
      return new DuplicatorSettings(_matchByName, _matchByModifiedDate, _matchByContent, _ignoreFileSizeUnder,
        _ignoreFileSizeOver, _fileSizeUnder, _fileSizeOver);
    }

    #endregion
  }
}
