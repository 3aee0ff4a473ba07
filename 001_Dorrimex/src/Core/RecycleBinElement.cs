/*
 * Presents one or more per-drive recycle bins as a single bindable element. Totals for used space,
 * item count and allocated space are summed over the bins on every read. Each bin also gets a
 * summary row for display. RecycleBinInfo supplies and caches the raw figures, and Refresh reloads
 * them before raising change notifications. UsedSpaceOffset is an extra byte amount added to the
 * used space, both in the total and in every summary row.
 */
using Dorrimex.Framework;
using Caliburn.Micro;
using Microsoft.Win32;
using Dorrimex.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Dorrimex.Core
{
  internal class RecycleBinElement : PropertyChangedBase
  {
    /// <summary>
    /// Keyed by drive letter, so each drive appears at most once.
    /// </summary>
    private readonly Dictionary<string, RecycleBinInfo> _bins;
    private string _name;
    private string _description;
    private long _usedSpaceOffset;

    public string UserSummary
    {
      get
      {
        return Dorrimex.Properties.Resources.RecycleBin_CurrentUser;
      }
    }

    public IEnumerable<RecycleBinInfo> Bins
    {
      get
      {
        return (IEnumerable<RecycleBinInfo>) this._bins.Values;
      }
    }

    public BindableCollection<RecycleBinElement.RecycleBinSummaryElement> BinsSummary { get; }

    public long UsedSpace
    {
      get
      {
        return this._bins.Values.Sum(b => b.UsedSize) + this.UsedSpaceOffset;
      }
    }

    public long FileCount
    {
      get
      {
        return this._bins.Values.Sum(b => b.ItemsNumber);
      }
    }

    public long AllocatedSpace
    {
      get
      {
        return this._bins.Values.Sum(b => b.AllocatedSize);
      }
    }

    public int UsedSpacePercent
    {
      get
      {
        // Rounded to a whole percent; for example, 450 used of 1000 allocated gives 45. When there
        // is no allocated space, the result is 0 rather than a division by zero.
        if (this.AllocatedSpace > 0L)
          return (int) Math.Round((decimal) this.UsedSpace / (decimal) this.AllocatedSpace * 100M);
        return 0;
      }
    }

    public long UsedSpaceOffset
    {
      get
      {
        return this._usedSpaceOffset;
      }
      set
      {
        if (value == this._usedSpaceOffset)
          return;
        this._usedSpaceOffset = value;
        // Copies the offset into every summary row so that their UsedSpace text agrees with the
        // total.
        this.BinsSummary.Apply(bs => bs.UsedSpaceOffset = this._usedSpaceOffset);
      }
    }

    public RecycleBinElement(RecycleBinInfo recycleBinInfo)
    {
      this._bins = new Dictionary<string, RecycleBinInfo>()
      {
        {
          recycleBinInfo.DriveLetter,
          recycleBinInfo
        }
      };
      this.BinsSummary = new BindableCollection<RecycleBinElement.RecycleBinSummaryElement>(this._bins.Values.Select(rbi => new RecycleBinElement.RecycleBinSummaryElement(rbi)));
    }

    public RecycleBinElement(RecycleBinInfo[] recycleBinsInfo)
    {
      // ToDictionary throws if two bins share a drive letter.
      this._bins = recycleBinsInfo.ToDictionary(rbi => rbi.DriveLetter, rbi => rbi);
      this.BinsSummary = new BindableCollection<RecycleBinElement.RecycleBinSummaryElement>(this._bins.Values.Select(rbi => new RecycleBinElement.RecycleBinSummaryElement(rbi)));
    }

    public override void Refresh()
    {
      // The bins are reloaded before the summaries and this element raise their notifications, so
      // bound views read the fresh values.
      foreach (RecycleBinInfo recycleBinInfo in this._bins.Values)
        recycleBinInfo.Refresh();
      this.BinsSummary.Apply(b => b.Refresh());
      base.Refresh();
    }

    public void Open()
    {
      Process.Start("explorer.exe", "shell:RecycleBinFolder");
    }

    public class RecycleBinSummaryElement : PropertyChangedBase
    {
      private readonly RecycleBinInfo _rbi;

      public string Drive
      {
        get
        {
          // For a drive letter such as "C:\" this gives "(C:)".
          return "(" + this._rbi.DriveLetter.TrimEnd('\\') + ")";
        }
      }

      public string UsedSpace
      {
        get
        {
          return string.Format(Dorrimex.Properties.Resources.RecycleBin_PercentOfUsed, Dorrimex.Framework.FileSystemExtensions.GetSizePercent(this._rbi.UsedSize + this.UsedSpaceOffset, this._rbi.AllocatedSize, 0), Dorrimex.Framework.FileSystemExtensions.ToFileSize(this._rbi.AllocatedSize, 2));
        }
      }

      public string ItemsNumber
      {
        get
        {
          return string.Format(Dorrimex.Properties.Resources.RecycleBin_Items, this._rbi.ItemsNumber);
        }
      }

      public bool IsAlmostFull
      {
        get
        {
          // Uses the raw used size without UsedSpaceOffset. A bin counts as almost full at 90
          // percent or more.
          return Dorrimex.Framework.FileSystemExtensions.GetSizePercent(this._rbi.UsedSize, this._rbi.AllocatedSize, 0) >= 90M;
        }
      }

      public long UsedSpaceOffset { get; set; }

      public RecycleBinSummaryElement(RecycleBinInfo rbi)
      {
        this._rbi = rbi;
      }
    }
  }
}
