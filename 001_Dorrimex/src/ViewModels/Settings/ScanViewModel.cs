/*
 * Binds scan and duplicate-matching options to the settings service. Collection options use the
 * Col-prefixed settings and matching options use the Dpl-prefixed ones, each written only on a
 * real change. The MFT option is gated by the license: it reads as false unless the edition is
 * Advanced, whatever is stored. While the screen is active it subscribes to the event aggregator.
 * A LicenseReloadedMessage re-raises notifications for the two license-dependent properties so the
 * view re-reads them, and the subscription ends on deactivation.
 */
using System.Threading;
using System.Threading.Tasks;
using Dorrimex.Core.Messages;
using Dorrimex.Framework.Licensing;
using Dorrimex.Services.Interfaces;
using Caliburn.Micro;

namespace Dorrimex.ViewModels.Settings
{
    internal sealed class ScanViewModel : Screen, IHandle<LicenseReloadedMessage>
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ISettingsService _settings;
        private readonly ILicense _license;

        /// <summary>
        /// Leaves every service null, so reading any property on an instance made this way throws.
        /// Only the injecting constructor gives a usable view model.
        /// </summary>
        public ScanViewModel()
        {

        }

        public ScanViewModel(IEventAggregator eventAggregator, ISettingsService settings, ILicense license)
        {
            _eventAggregator = eventAggregator;
            _settings = settings;
            _license = license;
        }

        /// <summary>
        /// The license is queried on every read, so the value follows the current edition without
        /// any cached state.
        /// </summary>
        public bool HasAdvancedLicense => _license.ProductEdition == ProductEdition.Advanced;

        public bool CanUseMft => HasAdvancedLicense;

        public bool UseMft
        {
            // Both conditions must hold. For example, with a non-Advanced license and ColUseMft
            // stored as true, this returns false.
            get => CanUseMft && _settings.ColUseMft;
            set
            {
                // The check compares against the stored setting, not the getter. With an
                // unlicensed edition and a stored true, setting true does nothing, while setting
                // false writes false and notifies.
                if (value.Equals(_settings.ColUseMft))
                    return;

                _settings.ColUseMft = value;
                NotifyOfPropertyChange(() => UseMft);
            }
        }

        public bool IgnoreHiddenFiles
        {
            get => _settings.ColIgnoreHiddenFiles;
            set
            {
                if (value.Equals(_settings.ColIgnoreHiddenFiles))
                    return;

                _settings.ColIgnoreHiddenFiles = value;
                NotifyOfPropertyChange(() => IgnoreHiddenFiles);
            }
        }

        public bool IgnoreProtectedSystemFiles
        {
            get => _settings.ColIgnoreProtectedFiles;
            set
            {
                if (value.Equals(_settings.ColIgnoreProtectedFiles))
                    return;

                _settings.ColIgnoreProtectedFiles = value;
                NotifyOfPropertyChange(() => IgnoreProtectedSystemFiles);
            }
        }

        public bool IgnoreZeroByteFiles
        {
            get => _settings.ColIgnoreZeroByteFiles;
            set
            {
                if (value.Equals(_settings.ColIgnoreZeroByteFiles))
                    return;

                _settings.ColIgnoreZeroByteFiles = value;
                NotifyOfPropertyChange(() => IgnoreZeroByteFiles);
            }
        }

        public bool IgnoreReadOnlyFiles
        {
            get => _settings.ColIgnoreReadOnlyFiles;
            set
            {
                if (value.Equals(_settings.ColIgnoreReadOnlyFiles))
                    return;

                _settings.ColIgnoreReadOnlyFiles = value;
                NotifyOfPropertyChange(() => IgnoreReadOnlyFiles);
            }
        }

        public bool MatchByName
        {
            get => _settings.DplMatchByName;
            set
            {
                if (value.Equals(_settings.DplMatchByName))
                    return;

                _settings.DplMatchByName = value;
                NotifyOfPropertyChange(() => MatchByName);
            }
        }

        public bool MatchByModifiedDate
        {
            get => _settings.DplMatchByModifiedDate;
            set
            {
                if (value.Equals(_settings.DplMatchByModifiedDate))
                    return;

                _settings.DplMatchByModifiedDate = value;
                NotifyOfPropertyChange(() => MatchByModifiedDate);
            }
        }

        public bool MatchByContent
        {
            get => _settings.DplMatchByContent;
            set
            {
                if (value.Equals(_settings.DplMatchByContent))
                    return;

                _settings.DplMatchByContent = value;
                NotifyOfPropertyChange(() => MatchByContent);
            }
        }

        public bool IgnoreFileSizeUnder
        {
            get => _settings.DplIgnoreFileSizeUnder;
            set
            {
                if (value.Equals(_settings.DplIgnoreFileSizeUnder))
                    return;

                _settings.DplIgnoreFileSizeUnder = value;
                NotifyOfPropertyChange(() => IgnoreFileSizeUnder);
            }
        }

        public bool IgnoreFileSizeOver
        {
            get => _settings.DplIgnoreFileSizeOver;
            set
            {
                if (value.Equals(_settings.DplIgnoreFileSizeOver))
                    return;

                _settings.DplIgnoreFileSizeOver = value;
                NotifyOfPropertyChange(() => IgnoreFileSizeOver);
            }
        }

        public string FileSizeUnder
        {
            // The value is exposed as a string for a text box and formatted from the stored uint.
            get => _settings.DplFileSizeUnder.ToString();
            set
            {
                // Text that is not a uint is ignored, such as "abc", "-5", "" or anything above
                // 4294967295, and so is text equal to the stored number. For example, "0012"
                // parses to 12, so it is skipped when 12 is stored. No notification is raised in
                // either case.
                if (!uint.TryParse(value, out uint size) || size == _settings.DplFileSizeUnder)
                    return;

                _settings.DplFileSizeUnder = size;
                NotifyOfPropertyChange(() => FileSizeUnder);
            }
        }

        public string FileSizeOver
        {
            get => _settings.DplFileSizeOver.ToString();
            set
            {
                // Uses the same parse-and-compare rule as FileSizeUnder, applied to the upper
                // limit.
                if (!uint.TryParse(value, out uint size) || size == _settings.DplFileSizeOver)
                    return;

                _settings.DplFileSizeOver = size;
                NotifyOfPropertyChange(() => FileSizeOver);
            }
        }

        /// <summary>
        /// UseMft is raised as well because its getter depends on the license through CanUseMft, so
        /// a reloaded license can flip it without any setting changing.
        /// </summary>
        public async Task HandleAsync(LicenseReloadedMessage message, CancellationToken cancellationToken)
        {
            NotifyOfPropertyChange(() => CanUseMft);
            NotifyOfPropertyChange(() => UseMft);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // Subscribing on activation means license messages reach this screen only while it is
            // active. The handler runs on the thread that publishes the message.
            _eventAggregator.SubscribeOnPublishedThread(this);
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);
            // Removes the subscription made in OnActivateAsync, after the base deactivation has
            // run.
            _eventAggregator.Unsubscribe(this);
        }
    }
}
