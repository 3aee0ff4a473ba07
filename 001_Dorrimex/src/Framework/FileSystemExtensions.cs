using System;
using System.Globalization;

namespace Dorrimex.Framework
{
    /// <summary>
    /// Size formatting and arithmetic on byte counts, in binary units (1 KB = 1024 bytes).
    /// </summary>
    public static class FileSystemExtensions
    {
        private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB", "PB", "EB" };

        /// <summary>
        /// Writes a byte count with its unit, e.g. 1536 gives "1.5 KB". Bytes are written without
        /// decimals.
        /// </summary>
        public static string ToFileSize(this long size, int decimals = 1, UnitSizeType opt = UnitSizeType.Auto)
        {
            decimal value = size;
            var unit = 0;
            if (opt == UnitSizeType.kB)
            {
                value /= 1024;
                unit = 1;
            }
            else
            {
                while (Math.Abs(value) >= 1024 && unit < Units.Length - 1)
                {
                    value /= 1024;
                    unit++;
                }
            }

            var format = "N" + (unit == 0 ? 0 : decimals);
            return value.ToString(format, CultureInfo.CurrentCulture) + " " + Units[unit];
        }

        /// <summary>
        /// Part of the total in percent, rounded to the given decimals; 0 when the total is not
        /// positive.
        /// </summary>
        public static decimal GetSizePercent(long size, long totalSize, int decimals)
        {
            return totalSize > 0 ? Math.Round((decimal)size / totalSize * 100, decimals) : 0;
        }

        /// <summary>
        /// Whole megabytes, rounded down.
        /// </summary>
        public static long BytesToMegabytes(this long bytes)
        {
            return bytes / (1024 * 1024);
        }
    }
}
