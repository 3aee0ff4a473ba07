/*
 * Declares the application settings as typed read-write properties, grouped by the header comments
 * below. It also declares a SettingsChanged event, a reset to defaults and a flag reporting that
 * reset. Consumers can subscribe to SettingsChanged rather than polling the properties.
 * DeferChanging hands back an IDisposable, so a caller can scope several writes in one using
 * block.
 */
using Dorrimex.Enums;
using Dorrimex.Framework.Logging;
using Zalrevel.Behaviors;
using System;

namespace Dorrimex.Services.Interfaces
{
    interface ISettingsService
    {
        event EventHandler<SettingsChangedEventArgs> SettingsChanged;

        /// <summary>
        /// Returns IDisposable so a batch of setting writes can be wrapped in a using statement.
        /// </summary>
        IDisposable DeferChanging();
        void ResetToDefaults();

        // General
        bool IsSettingsReset { get; }
        GridViewDensity GridViewDensity { get; set; }
        bool ShowGridLines { get; set; }
        bool OpenContentMaximized { get; set; }
        bool CenterWindowWhenOpeningPane { get; set; }
        bool AnimateWindowCentering { get; set; }
        bool SaveScanSources { get; set; }

        // Advanced
        bool RunScanAtStartup { get; set; }
        bool FindDuplicatesByDefault { get; set; }
        bool UseAdvancedModeByDefault { get; set; }

        // Update
        bool UpdateAutomatically { get; set; }
        string UpdateChannel { get; set; }

        // Duplicator
        uint DplFileSizeUnder { get; set; }
        bool ColIgnoreHiddenFiles { get; set; }
        bool ColIgnoreProtectedFiles { get; set; }
        bool ColUseMft { get; set; }
        string Language { get; set; }
        bool DplMatchByName { get; set; }
        bool DplMatchByModifiedDate { get; set; }
        bool DplMatchByContent { get; set; }
        bool ColIgnoreZeroByteFiles { get; set; }

        // Duplicator - Advanced
        uint DplFileSizeOver { get; set; }
        bool DplIgnoreFileSizeUnder { get; set; }
        bool DplIgnoreFileSizeOver { get; set; }
        /// <summary>
        /// ProxyServer through ProxyPassword have the same types and order as the
        /// server-to-password parameters of IProxyService.SetProxy, so stored values can be passed
        /// across directly.
        /// </summary>
        string ProxyServer { get; set; }
        int ProxyPort { get; set; }
        bool ProxyUseAuth { get; set; }
        string ProxyUser { get; set; }
        string ProxyPassword { get; set; }
        ProxyType ProxyType { get; set; }
        bool ShellAddCmRun { get; set; }
        bool ShellAddCmRunDrive { get; set; }
        bool ColAnalyzeAllFileTypes { get; set; }
        string ColUserFileTypes { get; set; }
        bool SkipUacWarning { get; set; }
        string ColExcludedFolders { get; set; }
        string ColExcludedFiles { get; set; }
        bool ColIgnoreReadOnlyFiles { get; set; }
        bool SendUsageData { get; set; }
        bool WarnRecycleBinSilentlyEmptied { get; set; }

        // Behaviors
        ExeRunAction ExeRunAction { get; set; }

        // Debug
        LogLevel MinimumLogLevel { get; set; }
    }
}
