/*
 * Computes used space per drive as total minus free space, keyed by root path. It adds these up
 * for the computer total and sums the sizes of the scanned root elements. Duplicate root paths
 * make ToDictionary throw.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dorrimex.Core
{
  internal class SizeSummary
  {
    public long Computer { get; set; }
    public Dictionary<string, long> Drives { get; set; }
    public long ScanSession { get; set; }

    public static SizeSummary Get(IEnumerable<DiskElement> drives, IEnumerable<ElementBase> rootElements)
    {
      Dictionary<string, long> usedByDrive = drives.ToDictionary(d => d.RootPath, d => d.TotalSpace - d.FreeSpace);
      return new SizeSummary()
      {
        Computer = usedByDrive.Sum(d => d.Value),
        Drives = usedByDrive,
        ScanSession = rootElements.Sum(elmt => elmt.Size)
      };
    }
  }
}
