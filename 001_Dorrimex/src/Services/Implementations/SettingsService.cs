/*
 * Holds every user setting in one private configuration object, which is read from the persistent
 * service under the key "settings" when the service is built and written back whole after each
 * change that takes effect. Each public property reads from that object, and its setter stores,
 * saves and raises SettingsChanged with the property's name. DeferChanging opens a batch in which
 * setters only queue values by property name. Disposing the returned helper replays the queued
 * values through the same setters with per-property events switched off, then raises one event
 * listing the replayed names. Defaults come from DefaultValue attributes on the configuration
 * class, applied by reflection when loading fails or when ResetToDefaults is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Dorrimex.Core;
using Dorrimex.Enums;
using Dorrimex.Core.Notifications;
using Dorrimex.Framework.Logging;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using Newtonsoft.Json;
using Zalrevel.Behaviors;

namespace Dorrimex.Services.Implementations
{
    /// <summary>
    /// Provides access to application settings and stores these settings through the persistent service.
    /// </summary>
    internal sealed class SettingsService : ISettingsService
    {
        /// <summary>
        /// Used in two places only: Load reads from it and Save writes to it, both under the single
        /// key "settings". Every effective change therefore rewrites the whole configuration
        /// object, not just the one field that changed.
        /// </summary>
        private readonly IPersistentService _persistentService;
        /// <summary>
        /// Used only by Load, and only when the read reports a Fatal status.
        /// </summary>
        private readonly INotificationService _notificationService;
        /// <summary>
        /// The single live copy of all values; every getter reads it and every setter writes it.
        /// ResetToDefaults swaps in a new instance instead of changing fields, so never keep a
        /// reference to the old object.
        /// </summary>
        private SettingsConfiguration _settings;

        /// <summary>
        /// Occurs when the value of any user setting changes.
        /// </summary>
        public event EventHandler<SettingsChangedEventArgs> SettingsChanged;

        /// <summary>
        /// Maps a public property name of this service to the last value set for it during the open
        /// batch. Entries exist only between DeferChanging and EndDefer, which clears the
        /// dictionary after replaying it.
        /// </summary>
        private readonly Dictionary<string, object> _deferredChanges = new Dictionary<string, object>();

        /// <summary>
        /// True at all times except during EndDefer's replay loop. Setters check it so that the
        /// replay still stores and saves each value but raises no per-property event.
        /// </summary>
        public bool IsChangeNotificationEnabled { get; private set; } = true;

        /// <summary>
        /// Load runs first so that _settings is already assigned when the SendUsageData setter
        /// below reads it.
        /// </summary>
        public SettingsService(IPersistentService persistentService, INotificationService notificationService)
        {
            _persistentService = persistentService;
            _notificationService = notificationService;
            Load();

            // Builds whose code level is not Stable switch usage data on at every start. The
            // assignment goes through the public setter: a stored false is replaced and saved, and
            // a stored true returns early with no save. No handler can be attached while the
            // constructor is still running, so the event this may raise reaches nobody.
            if (Global.CodeLevel != CodeLevel.Stable)
            {
                SendUsageData = true;
            }
        }

        // ------------------------------------------------------
        // COMMON SETTINGS

        public bool IsChangingDeferred { get; private set; }

        /// <summary>
        /// Every setter below follows the same order. First, outside a batch, an unchanged value
        /// returns early, so there is no save and no event. Second, while a batch is open, the
        /// value is only queued under this property's name, even when it is the stored one.
        /// Otherwise, the value is stored, saved, and announced under this property's name, unless
        /// EndDefer's replay has notifications switched off.
        /// </summary>
        public GridViewDensity GridViewDensity
        {
            // Getters read _settings directly and ignore an open batch. A value queued after
            // DeferChanging is invisible here until EndDefer replays it, so code inside a batch
            // still reads the old value.
            get => _settings.GridViewDensity;
            set
            {
                if (_settings.GridViewDensity == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    // CallerMemberName gives AddDeferredChange the name "GridViewDensity".
                    // EndDefer later finds the setter by that same name through reflection, so the
                    // call must stay directly inside the setter and not move into a shared helper
                    // method.
                    AddDeferredChange(value);
                    return;
                }

                // The store comes before Save so the persisted object holds the new value. The
                // event comes last, so handlers that read the property back see the value that was
                // saved.
                _settings.GridViewDensity = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    // Called with no argument so that CallerMemberName reports this property's
                    // name as the only changed key.
                    OnSettingsChanged();
                }
            }
        }

        public bool ShowGridLines
        {
            get => _settings.ShowGridLines;
            set
            {
                // Booleans compare by value, so writing true over a stored true outside a batch
                // costs nothing: no save and no event.
                if (_settings.ShowGridLines == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.ShowGridLines = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool OpenContentMaximized
        {
            get => _settings.OpenContentMaximized;
            set
            {
                if (_settings.OpenContentMaximized == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.OpenContentMaximized = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool CenterWindowWhenOpeningPane
        {
            get => _settings.CenterWindowWhenOpeningPane;
            set
            {
                if (_settings.CenterWindowWhenOpeningPane == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.CenterWindowWhenOpeningPane = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool AnimateWindowCentering
        {
            get => _settings.AnimateWindowCentering;
            set
            {
                if (_settings.AnimateWindowCentering == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.AnimateWindowCentering = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool SaveScanSources
        {
            get => _settings.SaveScanSources;
            set
            {
                if (_settings.SaveScanSources == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.SaveScanSources = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool RunScanAtStartup
        {
            get => _settings.RunScanAtStartup;
            set
            {
                if (_settings.RunScanAtStartup == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.RunScanAtStartup = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool FindDuplicatesByDefault
        {
            get => _settings.FindDuplicatesByDefault;
            set
            {
                if (_settings.FindDuplicatesByDefault == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.FindDuplicatesByDefault = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool UseAdvancedModeByDefault
        {
            get => _settings.UseAdvancedModeByDefault;
            set
            {
                if (_settings.UseAdvancedModeByDefault == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.UseAdvancedModeByDefault = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool UpdateAutomatically
        {
            get => _settings.UpdateAutomatically;
            set
            {
                if (_settings.UpdateAutomatically == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.UpdateAutomatically = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public string UpdateChannel
        {
            get => _settings.UpdateChannel;
            set
            {
                // For strings, == is an ordinal, case-sensitive comparison. "Beta" and "beta"
                // count as different, and so do null and "", so either switch stores, saves and
                // raises the event.
                if (_settings.UpdateChannel == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.UpdateChannel = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public uint DplFileSizeUnder
        {
            get => _settings.DplFileSizeUnder;
            set
            {
                // uint compares numerically. Inside a batch the value is boxed as a uint, and
                // AddDeferredChange compares it with the getter's boxed uint, so an equal number
                // removes the queued entry.
                if (_settings.DplFileSizeUnder == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.DplFileSizeUnder = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool ColIgnoreHiddenFiles
        {
            get => _settings.ColIgnoreHiddenFiles;
            set
            {
                if (_settings.ColIgnoreHiddenFiles == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.ColIgnoreHiddenFiles = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool ColIgnoreProtectedFiles
        {
            get => _settings.ColIgnoreProtectedFiles;
            set
            {
                if (_settings.ColIgnoreProtectedFiles == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.ColIgnoreProtectedFiles = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool ColUseMft
        {
            get => _settings.ColUseMft;
            set
            {
                if (_settings.ColUseMft == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.ColUseMft = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public string Language
        {
            get => _settings.Language;
            set
            {
                // Same ordinal comparison as UpdateChannel: "en-US" and "en-us" are treated as a
                // change and both saved.
                if (_settings.Language == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.Language = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool DplMatchByName
        {
            get => _settings.DplMatchByName;
            set
            {
                if (_settings.DplMatchByName == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.DplMatchByName = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool DplMatchByModifiedDate
        {
            get => _settings.DplMatchByModifiedDate;
            set
            {
                if (_settings.DplMatchByModifiedDate == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.DplMatchByModifiedDate = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool DplMatchByContent
        {
            get => _settings.DplMatchByContent;
            set
            {
                if (_settings.DplMatchByContent == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.DplMatchByContent = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool ColIgnoreZeroByteFiles
        {
            get => _settings.ColIgnoreZeroByteFiles;
            set
            {
                if (_settings.ColIgnoreZeroByteFiles == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.ColIgnoreZeroByteFiles = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public uint DplFileSizeOver
        {
            get => _settings.DplFileSizeOver;
            set
            {
                if (_settings.DplFileSizeOver == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.DplFileSizeOver = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool DplIgnoreFileSizeUnder
        {
            get => _settings.DplIgnoreFileSizeUnder;
            set
            {
                if (_settings.DplIgnoreFileSizeUnder == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.DplIgnoreFileSizeUnder = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool DplIgnoreFileSizeOver
        {
            get => _settings.DplIgnoreFileSizeOver;
            set
            {
                if (_settings.DplIgnoreFileSizeOver == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.DplIgnoreFileSizeOver = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public string ProxyServer
        {
            get => _settings.ProxyServer;
            set
            {
                if (_settings.ProxyServer == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.ProxyServer = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        /// <summary>
        /// No range check is made here. Any int, including 0 or a negative number, is stored, saved
        /// and announced like any other value.
        /// </summary>
        public int ProxyPort
        {
            get => _settings.ProxyPort;
            set
            {
                if (_settings.ProxyPort == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.ProxyPort = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool ProxyUseAuth
        {
            get => _settings.ProxyUseAuth;
            set
            {
                if (_settings.ProxyUseAuth == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.ProxyUseAuth = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public string ProxyUser
        {
            get => _settings.ProxyUser;
            set
            {
                if (_settings.ProxyUser == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.ProxyUser = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public string ProxyPassword
        {
            get => _settings.ProxyPassword;
            set
            {
                if (_settings.ProxyPassword == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.ProxyPassword = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public ProxyType ProxyType
        {
            get => _settings.ProxyType;
            set
            {
                // Enum values compare by their underlying number, so assigning the current member
                // is a no-op outside a batch.
                if (_settings.ProxyType == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.ProxyType = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool ShellAddCmRun
        {
            get => _settings.ShellAddCmRun;
            set
            {
                if (_settings.ShellAddCmRun == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.ShellAddCmRun = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool ShellAddCmRunDrive
        {
            get => _settings.ShellAddCmRunDrive;
            set
            {
                if (_settings.ShellAddCmRunDrive == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.ShellAddCmRunDrive = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool ColAnalyzeAllFileTypes
        {
            get => _settings.ColAnalyzeAllFileTypes;
            set
            {
                if (_settings.ColAnalyzeAllFileTypes == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.ColAnalyzeAllFileTypes = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public string ColUserFileTypes
        {
            get => _settings.ColUserFileTypes;
            set
            {
                if (_settings.ColUserFileTypes == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.ColUserFileTypes = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool SkipUacWarning
        {
            get => _settings.SkipUacWarning;
            set
            {
                if (_settings.SkipUacWarning == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.SkipUacWarning = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public string ColExcludedFolders
        {
            get => _settings.ColExcludedFolders;
            set
            {
                if (_settings.ColExcludedFolders == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.ColExcludedFolders = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public string ColExcludedFiles
        {
            get => _settings.ColExcludedFiles;
            set
            {
                if (_settings.ColExcludedFiles == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.ColExcludedFiles = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool ColIgnoreReadOnlyFiles
        {
            get => _settings.ColIgnoreReadOnlyFiles;
            set
            {
                if (_settings.ColIgnoreReadOnlyFiles == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.ColIgnoreReadOnlyFiles = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        /// <summary>
        /// Also written by the constructor for non-Stable builds, so a user's false is overwritten
        /// on those builds at each start.
        /// </summary>
        public bool SendUsageData
        {
            get => _settings.SendUsageData;
            set
            {
                if (_settings.SendUsageData == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.SendUsageData = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public bool WarnRecycleBinSilentlyEmptied
        {
            get => _settings.WarnRecycleBinSilentlyEmptied;
            set
            {
                if (_settings.WarnRecycleBinSilentlyEmptied == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.WarnRecycleBinSilentlyEmptied = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public ExeRunAction ExeRunAction
        {
            get => _settings.ExeRunAction;
            set
            {
                if (_settings.ExeRunAction == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.ExeRunAction = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        public LogLevel MinimumLogLevel
        {
            get => _settings.MinimumLogLevel;
            set
            {
                // Same enum comparison as the other enum-typed settings; only a different member
                // triggers a save.
                if (_settings.MinimumLogLevel == value && !IsChangingDeferred)
                {
                    return;
                }

                if (IsChangingDeferred)
                {
                    AddDeferredChange(value);
                    return;
                }

                _settings.MinimumLogLevel = value;
                Save();

                if (IsChangeNotificationEnabled)
                {
                    OnSettingsChanged();
                }
            }
        }

        // ------------------------------------------------------
        // METHODS

        private void Load()
        {
            // The read is typed as SettingsConfiguration, the nested private class, under the same
            // key Save writes.
            PersistentResult<SettingsConfiguration> result = _persistentService.GetValue<SettingsConfiguration>("settings");
            if (result.IsSuccess)
            {
                // A successful read adopts the returned object as it is. IsSettingsReset stays
                // false in that case.
                _settings = result.Value;
            }
            else
            {
                // Only a Fatal status shows a warning to the user; any other failed status falls
                // through silently. Either way ResetToDefaults then replaces _settings and saves
                // it, so a failed read overwrites the stored entry with defaults.
                if (result.Status == PersistentResultStatus.Fatal)
                {
                    _notificationService.Notify(Resources.Settings_Error_LoadSettings, "", NotificationType.Warning);
                }
                ResetToDefaults();
            }
        }

        private void Save()
        {
            // Writes the whole object. Each effective set calls this once, so replaying a batch of
            // three queued properties writes three times.
            _persistentService.SetValue("settings", _settings);
        }

        /// <summary>
        /// Replaces every value at once but raises no SettingsChanged event, so listeners learn of
        /// the reset only by reading properties or checking IsSettingsReset. It leaves
        /// _deferredChanges alone: if a batch is open, its queued values are replayed over the
        /// defaults when that batch ends.
        /// </summary>
        public void ResetToDefaults()
        {
            _settings = SettingsConfiguration.CreateWithDefaults();
            Save();
            // This is the only place the flag is set, and only ever to true. Once any reset
            // happens in this instance, whether from a failed Load or an outside call, it stays
            // true.
            IsSettingsReset = true;
        }

        /// <summary>
        /// Gets a value that indicates whether the settings files didn't exist and were reset to defaults in <see langword="this" /> application instance.
        /// </summary>
        public bool IsSettingsReset { get; private set; }

        /// <summary>
        /// Batches don't nest. A second call while one is open just sets the flag again. The first
        /// Dispose ends the batch for every helper, setters called after it apply at once, and each
        /// later Dispose runs EndDefer on an empty queue, raising an event with no keys.
        /// </summary>
        public IDisposable DeferChanging()
        {
            IsChangingDeferred = true;
            return new DeferHelper(this);
        }

        #region Defer Helper

        /// <summary>
        /// The only link between a batch and its end: holding it keeps setters in queueing mode,
        /// and disposing it triggers the replay.
        /// </summary>
        private class DeferHelper : IDisposable
        {
            private readonly SettingsService _settings;

            public DeferHelper(SettingsService settings)
            {
                _settings = settings;
            }

            public void Dispose()
            {
                // EndDefer runs on every Dispose call. Disposing the same helper twice therefore
                // raises a second event carrying an empty key array.
                _settings?.EndDefer();
                GC.SuppressFinalize(this);
            }
        }

        #endregion

        /// <summary>
        /// Records a change made while a batch is open, keyed by the calling setter's name. When
        /// the same property is set twice, the last value wins, and it is reported only once when
        /// the batch ends; a value set back to the stored one drops the queued change.
        /// </summary>
        private void AddDeferredChange(object value, [CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills the name from the calling setter, so this guard only matters
            // if a caller passes null or an empty string explicitly.
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            // Reads the stored value through this service's public getter and compares with
            // object.Equals, which compares boxed numbers, enums and strings by value. Example:
            // ShowGridLines is stored true; inside a batch, setting false queues false, and
            // setting true again removes the entry, so nothing is saved or reported for it.
            if (Equals(GetType().GetProperty(propertyName)?.GetValue(this), value))
                _deferredChanges.Remove(propertyName);
            else
                _deferredChanges[propertyName] = value;
        }

        private void EndDefer()
        {
            // Cleared before the replay so each SetValue below takes the store-and-save branch. If
            // it stayed set, the setters would call AddDeferredChange again and the queued values
            // would never reach _settings.
            IsChangingDeferred = false;
            // Switched off so the replay raises no per-property events; listeners get the single
            // combined event at the end instead.
            IsChangeNotificationEnabled = false;

            foreach (KeyValuePair<string, object> change in _deferredChanges)
            {
                // Replays through each public setter by name, so every value is stored and saved
                // separately. A key with no matching public property is skipped by the
                // null-conditional. If the stored value already equals the queued one, for example
                // after ResetToDefaults, the setter returns early without saving, yet the key is
                // still reported below.
                GetType().GetProperty(change.Key)?.SetValue(this, change.Value);
            }

            IsChangeNotificationEnabled = true;
            // Keys are copied to an array before Clear, because the Keys collection is a live view
            // of the dictionary and would be empty afterwards. Example: a batch that set Language
            // and ProxyPort produces two saves and one event carrying both names.
            string[] changedKeys = _deferredChanges.Keys.ToArray();
            _deferredChanges.Clear();
            // Raised even when the queue was empty, with an empty key array.
            OnSettingsChanged(new SettingsChangedEventArgs(changedKeys));
        }

        // ------------------------------------------------------

        private void OnSettingsChanged(SettingsChangedEventArgs e)
        {
            // The null-conditional means nothing happens when there are no subscribers. Handlers
            // run synchronously on the caller's thread, after the save has already happened.
            SettingsChanged?.Invoke(this, e);
        }

        // ------------------------------------------------------

        private void OnSettingsChanged([CallerMemberName] string propertyName = null)
        {
            // The one-element array has the same shape as the batch event, so handlers can loop
            // over changed names the same way in both cases.
            OnSettingsChanged(new SettingsChangedEventArgs(new[] { propertyName }));
        }

        /// <summary>
        /// The serialized form of the settings. JsonProperty gives the key Newtonsoft.Json writes
        /// each property under, so renaming a C# property keeps its stored key, while editing a
        /// JsonProperty string changes it. The DefaultValue attributes are what GetDefaultValue
        /// applies on reset.
        /// </summary>
        private class SettingsConfiguration
        {
            // --------------------------
            // COMMON SETTINGS
            // --------------------------

            #region Grid Settings

            [DefaultValue(true), JsonProperty("grid.ShowGridLines")]
            public bool ShowGridLines { get; set; }

            [DefaultValue(GridViewDensity.High), JsonProperty("grid.Density")]
            public GridViewDensity GridViewDensity { get; set; }

            #endregion

            #region Misc

            [DefaultValue(true), JsonProperty("app.centerWindowWhenOpeningPane")]
            public bool CenterWindowWhenOpeningPane { get; set; }

            /// <summary>
            /// No DefaultValue attribute here, so a reset leaves this false. The same holds for
            /// every bool without one, and for strings it means null.
            /// </summary>
            [JsonProperty("app.openContentMaximized")]
            public bool OpenContentMaximized { get; set; }

            [DefaultValue(true), JsonProperty("app.animateWindowCentering")]
            public bool AnimateWindowCentering { get; set; }

            [JsonProperty("app.saveScanSources")]
            public bool SaveScanSources { get; set; }

            [JsonProperty("app.runScanAtStartup")]
            public bool RunScanAtStartup { get; set; }

            #endregion

            #region Module Empty Folders

            [JsonProperty("app.findDuplicatesByDefault")]
            public bool FindDuplicatesByDefault { get; set; }

            [JsonProperty("app.advancedModeByDefault")]
            public bool UseAdvancedModeByDefault { get; set; }

            #endregion

            #region Updates

            /// <summary>
            /// The attribute already holds a string, so the conversion in GetDefaultValue keeps
            /// "en-US" unchanged.
            /// </summary>
            [DefaultValue("en-US"), JsonProperty("app.language")]
            public string Language { get; set; }

            [DefaultValue(true), JsonProperty("app.updateAutomatically")]
            public bool UpdateAutomatically { get; set; }

            /// <summary>
            /// No default attribute, so this is null after a reset until a value is set.
            /// </summary>
            [JsonProperty("app.updateChannel")]
            public string UpdateChannel { get; set; }

            #endregion

            #region UAC

            [DefaultValue(true), JsonProperty("app.skipUacWarning")]
            public bool SkipUacWarning { get; set; }

            #endregion

            #region Usage

            [DefaultValue(true), JsonProperty("app.sendUsageData")]
            public bool SendUsageData { get; set; }

            #endregion

            #region Other

            [DefaultValue(ExeRunAction.Ask), JsonProperty("app.exeRunAction")]
            public ExeRunAction ExeRunAction { get; set; }

            [DefaultValue(LogLevel.Information), JsonProperty("app.minimumLogLevel")]
            public LogLevel MinimumLogLevel { get; set; }

            #endregion

            // --------------------------
            // SHELL INTEGRATION SETTINGS
            // --------------------------

            #region Shell Options Settings

            [DefaultValue(true), JsonProperty("shell.addCmRun")]
            public bool ShellAddCmRun { get; set; }

            [DefaultValue(true), JsonProperty("shell.addCmDrive")]
            public bool ShellAddCmRunDrive { get; set; }

            #endregion

            // --------------------------
            // COLLECTOR SETTINGS
            // --------------------------

            #region Collector Settings

            [DefaultValue(true), JsonProperty("collector.useMft")]
            public bool ColUseMft { get; set; }

            [DefaultValue(true), JsonProperty("collector.ignoreHiddenFiles")]
            public bool ColIgnoreHiddenFiles { get; set; }

            [DefaultValue(true), JsonProperty("collector.ignoreProtectedFiles")]
            public bool ColIgnoreProtectedFiles { get; set; }

            [DefaultValue(true), JsonProperty("collector.ignoreZeroByteFiles")]
            public bool ColIgnoreZeroByteFiles { get; set; }

            [DefaultValue(true), JsonProperty("collector.analyzeAllFileTypes")]
            public bool ColAnalyzeAllFileTypes { get; set; }

            [JsonProperty("collector.userFileTypes")]
            public string ColUserFileTypes { get; set; }

            /// <summary>
            /// Has no matching property on the service, so nothing in this class reads or changes
            /// it. It is still reset to null by CreateWithDefaults and written by every Save.
            /// </summary>
            [JsonProperty("collector.categoryStates")]
            public string ColCategoryStates { get; set; }

            [JsonProperty("collector.excludedFolders")]
            public string ColExcludedFolders { get; set; }

            [JsonProperty("collector.excludedFiles")]
            public string ColExcludedFiles { get; set; }

            [JsonProperty("collector.ignoreReadOnlyFiles")]
            public bool ColIgnoreReadOnlyFiles { get; set; }

            #endregion

            // --------------------------
            // DUPLICATES SETTINGS
            // --------------------------

            #region Duplicates Settings

            [DefaultValue(1), JsonProperty("duplicates.fileSizeUnder")]
            public uint DplFileSizeUnder { get; set; }

            [DefaultValue(false), JsonProperty("duplicates.matchByName")]
            public bool DplMatchByName { get; set; }

            [DefaultValue(true), JsonProperty("duplicates.matchByModifiedDate")]
            public bool DplMatchByModifiedDate { get; set; }

            [DefaultValue(false), JsonProperty("duplicates.matchByContent")]
            public bool DplMatchByContent { get; set; }

            /// <summary>
            /// The attribute stores the int 1024, and GetDefaultValue converts it to uint 1024 with
            /// Convert.ChangeType. The same path turns the int 1 of duplicates.fileSizeUnder into
            /// uint 1.
            /// </summary>
            [DefaultValue(1024), JsonProperty("duplicates.fileSizeOver")]
            public uint DplFileSizeOver { get; set; }

            [DefaultValue(true), JsonProperty("duplicates.ignoreFileSizeUnder")]
            public bool DplIgnoreFileSizeUnder { get; set; }

            [DefaultValue(false), JsonProperty("duplicates.ignoreFileSizeOver")]
            public bool DplIgnoreFileSizeOver { get; set; }

            #endregion

            // --------------------------
            // PROXY SETTINGS
            // --------------------------

            #region Proxy Settings

            [JsonProperty("proxy.server")]
            public string ProxyServer { get; set; }

            /// <summary>
            /// The attribute's int 8080 already matches the property type, so the conversion keeps
            /// it as it is.
            /// </summary>
            [DefaultValue(8080), JsonProperty("proxy.port")]
            public int ProxyPort { get; set; }

            [JsonProperty("proxy.useAuth")]
            public bool ProxyUseAuth { get; set; }

            [JsonProperty("proxy.user")]
            public string ProxyUser { get; set; }

            [JsonProperty("proxy.password")]
            public string ProxyPassword { get; set; }

            [DefaultValue(ProxyType.Auto), JsonProperty("proxy.type")]
            public ProxyType ProxyType { get; set; }

            #endregion

            #region Recycle Bin Settings

            [DefaultValue(true), JsonProperty("recycleBin.warnSilentlyEmptied")]
            public bool WarnRecycleBinSilentlyEmptied { get; set; }

            #endregion

            /// <summary>
            /// Looks the property up by its C# name, not its JSON key. An unknown name gives null,
            /// and the call does nothing. It neither saves nor raises events, so a caller outside
            /// this class would also need Save.
            /// </summary>
            public void SetDefault(string propertyName)
            {
                PropertyInfo property = GetType().GetProperty(propertyName);
                property?.SetValue(this, GetDefaultValue(property));
            }

            /// <summary>
            /// Visits every public instance property through GetProperties, including
            /// ColCategoryStates, so a newly added property with a public setter gets its default
            /// without changes here.
            /// </summary>
            public static SettingsConfiguration CreateWithDefaults()
            {
                SettingsConfiguration settings = new SettingsConfiguration();

                foreach (PropertyInfo propInfo in settings.GetType().GetProperties())
                {
                    propInfo.SetValue(settings, GetDefaultValue(propInfo));
                }

                return settings;
            }

            private static object GetDefaultValue(PropertyInfo property)
            {
                // Try use DefaultValueAttribute:
                try
                {
                    // When the attribute is present, its value is converted to the property's
                    // type. This is what turns int literals into uint for the duplicate size
                    // limits.
                    if (property.GetCustomAttribute(typeof(DefaultValueAttribute)) is DefaultValueAttribute attribute)
                    {
                        return Convert.ChangeType(attribute.Value, property.PropertyType);
                    }
                }
                catch { }

                // Reached when the property has no attribute or when Convert.ChangeType threw,
                // since the empty catch swallows the exception.
                return GetDefault(property.PropertyType);
            }

            private static object GetDefault(Type type)
            {
                // Value types get a zeroed instance: false for bool, 0 for numbers, and the member
                // with value 0 for enums. Reference types, including string, get null.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
        }
    }
}
