/*
 * Tells whether a file extension belongs to a fixed set of executable and script types.
 */
using System;
using System.Collections.Generic;

namespace Dorrimex.Core
{
  public static class Executables
  {
    private static readonly HashSet<string> Execs = new HashSet<string>((IEnumerable<string>) new string[17]
    {
      ".exe",
      ".bat",
      ".cmd",
      ".bin",
      ".com",
      ".cpl",
      ".msi",
      ".msp",
      ".ps1",
      ".vbe",
      ".vbs",
      ".ws",
      ".wsf",
      ".wsh",
      ".psc1",
      ".js",
      ".jse"
    }, (IEqualityComparer<string>) StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The comparison ignores case, and the extension must include its leading dot, so ".EXE"
    /// matches but "exe" does not.
    /// </summary>
    public static bool Contains(string extension)
    {
      return Executables.Execs.Contains(extension);
    }
  }
}
