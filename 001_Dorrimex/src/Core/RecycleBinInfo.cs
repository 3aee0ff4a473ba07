/*
 * Reads the used size, item count, capacity limit and delete setting of one drive's recycle bin,
 * and can empty that bin. Used size and item count come from the shell query call and are cached,
 * with -1 meaning not loaded yet. Capacity and the disabled flag come from the current user's
 * per-volume registry settings and are cached the same way. Each getter loads its group of values
 * on first use, and Refresh reloads both groups.
 */
using System;
using Dorrimex.Framework.Internal;
using Microsoft.Win32;
using Dorrimex.Properties;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace Dorrimex.Core
{
  internal class RecycleBinInfo
  {
    private bool? _disabled;
    private long _usedSize = -1;
    private long _itemsNumber = -1;
    private long _allocatedSize = -1;

    public string DriveLetter { get; }

    public string UserSid { get; }

    /// <summary>
    /// Triggers a load if needed and swallows any failure, so a drive without a usable bin reads as
    /// false instead of throwing.
    /// </summary>
    public bool Exists
    {
      get
      {
        try
        {
          if (this._usedSize < 0L)
            this.RefreshBasic();
          return this._usedSize >= 0L;
        }
        catch
        {
          return false;
        }
      }
    }

    public static bool DisplayConfirmation
    {
      get
      {
        // Reads the shell setting that suppresses the recycle confirmation and returns its
        // inverse.
        NativeMethods.SHELLSTATE pss = new NativeMethods.SHELLSTATE();
        NativeMethods.SHGetSetSettings(ref pss, NativeMethods.SSF.SSF_NOCONFIRMRECYCLE, false);
        return !pss.fNoConfirmRecycle;
      }
    }

    public long UsedSize
    {
      get
      {
        if (this._usedSize < 0L)
          this.RefreshBasic();
        return this._usedSize;
      }
    }

    public long ItemsNumber
    {
      get
      {
        if (this._itemsNumber < 0L)
          this.RefreshBasic();
        return this._itemsNumber;
      }
    }

    public long AllocatedSize
    {
      get
      {
        if (this._allocatedSize < 0L)
          this.RefreshBinSettings();
        return this._allocatedSize;
      }
    }

    public bool Disabled
    {
      get
      {
        if (!this._disabled.HasValue)
          this.RefreshBinSettings();
        return this._disabled.HasValue && this._disabled.Value;
      }
    }

    public RecycleBinInfo(string driveLetter)
    {
      this.DriveLetter = driveLetter;
      this.UserSid = null;
    }

    public void Refresh()
    {
      this.RefreshBasic();
      this.RefreshBinSettings();
    }

    public void Empty(bool noConfirmation = false)
    {
      uint flags = NativeMethods.SHERB_NOSOUND;
      if (noConfirmation)
        flags |= NativeMethods.SHERB_NOCONFIRMATION;
      int result = NativeMethods.SHEmptyRecycleBin(IntPtr.Zero, this.DriveLetter, flags);
      if (result != 0 && result != NativeMethods.E_UNEXPECTED_INT)
        throw new Win32Exception(Marshal.GetLastWin32Error());
    }

    private static void GetInfoFromWinApi(string driveLetter, out long usedSize, out long itemsNumber)
    {
      // The layout of the query structure depends on the process bitness, so the matching struct
      // and entry point are chosen at runtime. A nonzero return throws a Win32Exception.
      if (Environment.Is64BitProcess)
      {
        NativeMethods.SHQUERYRBINFO64 pSHQueryRBInfo = new NativeMethods.SHQUERYRBINFO64()
        {
          cbSize = Marshal.SizeOf(typeof (NativeMethods.SHQUERYRBINFO64))
        };
        if (NativeMethods.SHQueryRecycleBin64(driveLetter, ref pSHQueryRBInfo) != 0)
          throw new Win32Exception(Marshal.GetLastWin32Error());
        usedSize = pSHQueryRBInfo.i64Size;
        itemsNumber = pSHQueryRBInfo.i64NumItems;
      }
      else
      {
        NativeMethods.SHQUERYRBINFO32 pSHQueryRBInfo = new NativeMethods.SHQUERYRBINFO32()
        {
          cbSize = Marshal.SizeOf(typeof (NativeMethods.SHQUERYRBINFO32))
        };
        if (NativeMethods.SHQueryRecycleBin32(driveLetter, ref pSHQueryRBInfo) != 0)
          throw new Win32Exception(Marshal.GetLastWin32Error());
        usedSize = pSHQueryRBInfo.i64Size;
        itemsNumber = pSHQueryRBInfo.i64NumItems;
      }
    }

    private void RefreshBasic()
    {
      // Writes straight into the cache fields, replacing the -1 markers.
      RecycleBinInfo.GetInfoFromWinApi(this.DriveLetter, out this._usedSize, out this._itemsNumber);
    }

    private void RefreshBinSettings()
    {
      StringBuilder lpszVolumeName = new StringBuilder(100);
      if (!NativeMethods.GetVolumeNameForVolumeMountPoint(this.DriveLetter, lpszVolumeName, 100U))
        Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
      string volumeName = lpszVolumeName.ToString();
      // Takes the text between the first '{' and the first '}' of the volume name. That text must
      // parse as a GUID, which is used to find the per-volume registry key.
      string input = volumeName.Substring(volumeName.IndexOf('{') + 1, volumeName.IndexOf('}') - volumeName.IndexOf('{') - 1);
      Guid result;
      if (!Guid.TryParse(input, out result))
        throw new Exception("Unrecognized \"" + input + "\" volume GUID format.");
      using RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default);
      using RegistryKey subKey = baseKey.OpenSubKey(string.Format("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\BitBucket\\Volume\\{{{0}}}", result));
      if (subKey == null)
        throw new Exception("Can't find " + this.DriveLetter + " volume bin registry key.");
      long maxCapacity = Convert.ToInt64(subKey.GetValue("MaxCapacity"));
      object nukeOnDelete = subKey.GetValue("NukeOnDelete");
      // MaxCapacity is read as megabytes and converted to bytes; for example, 5000 becomes
      // 5,242,880,000.
      this._allocatedSize = maxCapacity * 1024L * 1024L;
      // A NukeOnDelete value of 1 is reported as Disabled.
      this._disabled = (int) nukeOnDelete == 1;
    }
  }
}
