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
      Dictionary<string, long> usedByDrive = drives.ToDictionary<DiskElement, string, long>((System.Func<DiskElement, string>) (d => d.RootPath), (System.Func<DiskElement, long>) (d => d.TotalSpace - d.FreeSpace));
      return new SizeSummary()
      {
        Computer = System.Linq.Enumerable.Sum<KeyValuePair<string, long>>((IEnumerable<KeyValuePair<string, long>>) usedByDrive, (System.Func<KeyValuePair<string, long>, long>) (d => d.Value)),
        Drives = usedByDrive,
        ScanSession = rootElements.Sum<ElementBase>((System.Func<ElementBase, long>) (elmt => elmt.Size))
      };
    }
  }
}
