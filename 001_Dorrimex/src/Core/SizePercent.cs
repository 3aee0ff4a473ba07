/*
 * Holds percentages of a size relative to the computer, drive, directory and scan totals, with -1
 * meaning not set. Each setter raises a change notification only when the value actually changes.
 * The static helpers compute percentages rounded to two decimals.
 */
using Caliburn.Micro;
using System;

namespace Dorrimex.Core
{
  internal class SizePercent : PropertyChangedBase
  {
    private decimal _computer = -1M;
    private decimal _drive = -1M;
    private decimal _directory = -1M;
    private decimal _scan = -1M;

    public decimal Computer
    {
      get
      {
        return this._computer;
      }
      set
      {
        if (value == this._computer)
          return;
        this._computer = value;
        this.NotifyOfPropertyChange(nameof (Computer));
      }
    }

    public decimal Drive
    {
      get
      {
        return this._drive;
      }
      set
      {
        if (value == this._drive)
          return;
        this._drive = value;
        this.NotifyOfPropertyChange(nameof (Drive));
      }
    }

    public decimal Directory
    {
      get
      {
        return this._directory;
      }
      set
      {
        if (value == this._directory)
          return;
        this._directory = value;
        this.NotifyOfPropertyChange(nameof (Directory));
      }
    }

    public decimal Scan
    {
      get
      {
        return this._scan;
      }
      set
      {
        if (value == this._scan)
          return;
        this._scan = value;
        this.NotifyOfPropertyChange(nameof (Scan));
      }
    }

    public static SizePercent OfDirectory(long currentSize, long? dirSize)
    {
      // Only Directory is filled in; the other three values stay at -1.
      return new SizePercent()
      {
        Directory = SizePercent.GetPercentOfDirectory(currentSize, dirSize)
      };
    }

    public static decimal GetPercent(long currentSize, long totalSize)
    {
      // For example, 1 of 3 gives 33.33. A zero or negative total gives 0.
      if (totalSize > 0L)
        return Math.Round((decimal) currentSize / (decimal) totalSize * 100M, 2);
      return 0.0M;
    }

    public static decimal GetPercentOfDirectory(long currentSize, long? dirSize)
    {
      // A missing directory size counts as 100 percent.
      if (!dirSize.HasValue)
        return 100M;
      // For example, 250 of 1000 gives 25.00. A zero or negative directory size gives 0.
      if (dirSize > 0L)
        return Math.Round((decimal) currentSize / (decimal) dirSize.Value * 100M, 2);
      return 0.0M;
    }
  }
}
