/*
 * Shows release notes in one of two modes. When update metadata is given, it describes the pending
 * update: its size and, if present, its release changes. Otherwise it loads the full changelog
 * from a local JSON file. Failures while reading or parsing that file are logged and leave the
 * list empty. A companion value converter maps each release change type to a brush from the
 * application resources, so entries can be colored by kind.
 */
using Dorrimex.Core;
using Dorrimex.Core.Update;
using Dorrimex.Enums;
using Dorrimex.Framework;
using Dorrimex.Framework.Logging;
using Dorrimex.Properties;
using Caliburn.Micro;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace Dorrimex.ViewModels.Utilities
{
    internal sealed class ReleaseNotesViewModel : Screen
    {
        public ReleaseNotesViewModel()
            : this(null, null)
        {
            // design only
        }

        public ReleaseNotesViewModel(ILogger logger, UpdateMetadata updateMetadata)
        {
            this.ReleaseInfos = new BindableCollection<ReleaseInfo>();
            // Non-null metadata means an update is available and switches the screen into update
            // mode, with its own title and size text.
            if (updateMetadata != null)
            {
                this.IsUpdate = true;
                this.DisplayName = Resources.Update_Title;
                this.UpdateSize = updateMetadata.Size.ToFileSize();
                // Release info without a change list is not added, so the list can stay empty even
                // in update mode.
                if (updateMetadata.ReleaseInfo?.ReleaseChanges != null)
                {
                    this.ReleaseInfos.Add(updateMetadata.ReleaseInfo);
                }
            }
            else
            {
                this.DisplayName = Resources.Update_Changelog;
                try
                {
                    string json = File.ReadAllText(Global.ChangelogFilePath, Encoding.UTF8);
                    // An empty file adds no entries and skips deserialization.
                    if (!string.IsNullOrEmpty(json))
                    {
                        // The file must hold a JSON array of release entries; any other shape
                        // throws and is handled by the catch below.
                        this.ReleaseInfos.AddRange(JsonConvert.DeserializeObject<IList<ReleaseInfo>>(json));
                    }
                }
                catch (Exception ex)
                {
                    // Covers a missing or unreadable file and malformed JSON; the screen still
                    // opens, with no entries.
                    logger.Error(ex, "Unable to load changelog.");
                }
            }
        }

        public bool IsUpdate { get; }
        public string UpdateSize { get; }
        public BindableCollection<ReleaseInfo> ReleaseInfos { get; }

        public void GoToReleaseHistory()
        {
            WebHelper.OpenHyperlink(ExternalLinks.AppGitHubChangelog);
        }
    }

    /// <summary>
    /// Returns DependencyProperty.UnsetValue for input that is not a ReleaseChangeType, so the
    /// binding falls back to its default. Unlisted enum values get the Unknown brush, and
    /// TryFindResource yields null when a resource key is missing.
    /// </summary>
    internal class ReleaseChangeTypeColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ReleaseChangeType type;
            if (value is ReleaseChangeType releaseChangeType)
            {
                type = releaseChangeType;
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }
            
            switch (type)
            {
                case ReleaseChangeType.Added:
                    return Application.Current.TryFindResource("Brush.ReleaseChange.Added");
                case ReleaseChangeType.Changed:
                    return Application.Current.TryFindResource("Brush.ReleaseChange.Changed");
                case ReleaseChangeType.Deprecated:
                    return Application.Current.TryFindResource("Brush.ReleaseChange.Deprecated");
                case ReleaseChangeType.Removed:
                    return Application.Current.TryFindResource("Brush.ReleaseChange.Removed");
                case ReleaseChangeType.Fixed:
                    return Application.Current.TryFindResource("Brush.ReleaseChange.Fixed");
                case ReleaseChangeType.Security:
                    return Application.Current.TryFindResource("Brush.ReleaseChange.Security");
                default:
                    return Application.Current.TryFindResource("Brush.ReleaseChange.Unknown");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The conversion works in one direction only.
            throw new NotSupportedException();
        }
    }
}
