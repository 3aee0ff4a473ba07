/*
 * Parses the command line into startup options: exact words turn update, demo and snapshot modes
 * on, and each "d" argument takes the following argument as a path to scan. Paths that are not
 * fully qualified or don't exist are logged as warnings and dropped. FindDuplicates and
 * DefaultView are set only when at least one valid path remains, and otherwise stay null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dorrimex.Enums;
using Dorrimex.Framework.FileSystem;
using Dorrimex.Framework.Logging;
using JetBrains.Annotations;

namespace Dorrimex.Core
{
  internal sealed class StartupArgs : IStartupArgs
  {
    // ====================================================== //
    #region Constants

    [PublicAPI] public const string CmdUpdate = "update";
    [PublicAPI] public const string CmdDemo = "demo";
    [PublicAPI] public const string CmdSnapshot = "snapshot";

    #endregion
    // ====================================================== //
    #region Fields

    private readonly ILogger _logger;

    #endregion
    // ====================================================== //
    #region Construction

    public StartupArgs([NotNull] ILogger logger)
    {
      _logger = logger;
    }

    #endregion
    // ====================================================== //
    #region Implementation of IStartupArgs

    public bool Update { get; set; }

    public bool IsDemoMode { get; set; }

    public bool Snapshot { get; set; }

    public bool? FindDuplicates { get; set; }

    public DefaultView? DefaultView { get; set; }

    public IList<string> ScanPaths { get; set; }

    public void Init([NotNull] string[] args)
    {
      // Init must receive the arguments array, never null.
      if (args == null) throw new ArgumentNullException(nameof(args));

      // Array Contains is an exact, case-sensitive match on a whole argument, unlike the
      // case-insensitive "d" test below.
      Update = args.Contains(CmdUpdate);
      IsDemoMode = args.Contains(CmdDemo);
      Snapshot = args.Contains(CmdSnapshot);

      var scanPaths = new List<string>();
      // Collects the index of every "d" or "D" argument, so several paths can be given, each after
      // its own "d".
      var dirs = args.Select((s, i) => s.Equals("d", StringComparison.OrdinalIgnoreCase) ? i : -1).Where(i => i != -1).ToArray();
      foreach (var arg in dirs)
      {
        // A "d" that is the last argument has no path after it and is skipped; the warning shows
        // its index.
        if (args.Length <= arg + 1)
        {
          _logger.Warn($"Directory path is missing for dir (\"d:{arg}\") argument.");
          continue;
        }

        // The next argument is taken as the path even if it is itself a word such as "f", which
        // then fails the checks below.
        var path = args[arg + 1];

        if (!path.IsPathFullyQualified())
        {
          _logger.Warn($"Specified path \"{path}\" needs to be fully-qualified.");
          continue;
        }

        // A file path is accepted as well as a directory.
        if (!Directory.Exists(path) && !File.Exists(path))
        {
          _logger.Warn($"Specified path \"{path}\" does not exist.");
          continue;
        }

        scanPaths.Add(path);
      }

      ScanPaths = scanPaths;
      if (ScanPaths.Any())
      {
        // For args "d", "C:\Data", "f": ScanPaths is ["C:\Data"], FindDuplicates true and
        // DefaultView Duplicates; with "e" instead the view is Content.
        FindDuplicates = args.Contains("e") || args.Contains("f");
        DefaultView = args.Contains("f") ? Enums.DefaultView.Duplicates : Enums.DefaultView.Content;
      }
    }

    #endregion
  }
}
