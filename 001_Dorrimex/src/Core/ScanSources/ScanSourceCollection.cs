/*
 * Keeps three bindable lists of scan sources, for regular, disk and startup sources, and enforces
 * the license limit on them. Without the Advanced edition each list may hold one source. The add
 * methods silently ignore a source beyond that limit or one already present by Equals. Any change
 * to a list, or any property change of a source in ScanSources, raises ScanSourcesChanged with
 * that list as sender and refreshes the three CanAdd properties. A license reload trims each list
 * back to its first source when Advanced is absent.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Dorrimex.Core.Messages;
using Dorrimex.Framework.Licensing;
using Caliburn.Micro;

namespace Dorrimex.Core.ScanSources
{
    internal class ScanSourceCollection : PropertyChangedBase, IHandle<LicenseReloadedMessage>
    {
        private readonly ILicense _license;

        public ScanSourceCollection(ILicense license, IEventAggregator eventAggregator)
        {
            // A null event aggregator is allowed, but the license-reload trimming then never runs.
            eventAggregator?.SubscribeOnPublishedThread(this);
            _license = license;
            ScanSources = new BindableCollection<ScanSource>();
            DiskScanSources = new BindableCollection<ScanSource>();
            StartupScanSources = new BindableCollection<ScanSource>();
            // These are weak event managers, so the lists do not keep this object alive through
            // the handlers.
            CollectionChangedEventManager.AddHandler(ScanSources, OnScanSourcesCollectionChanged);
            CollectionChangedEventManager.AddHandler(DiskScanSources, OnScanSourcesCollectionChanged);
            CollectionChangedEventManager.AddHandler(StartupScanSources, OnScanSourcesCollectionChanged);
        }

        public event EventHandler ScanSourcesChanged;

        public BindableCollection<ScanSource> ScanSources { get; }

        public BindableCollection<ScanSource> DiskScanSources { get; }

        public BindableCollection<ScanSource> StartupScanSources { get; }

        /// <summary>
        /// A null license counts as not Advanced.
        /// </summary>
        public bool HasAdvancedLicense => (_license != null) && (_license.ProductEdition == ProductEdition.Advanced);

        /// <summary>
        /// Without Advanced, an empty list gives true and a list with one source gives false.
        /// </summary>
        public bool CanAddScanSource => HasAdvancedLicense || (ScanSources.Count == 0);

        public bool CanAddDiskScanSource => HasAdvancedLicense || (DiskScanSources.Count == 0);

        public bool CanAddStartupScanSource => HasAdvancedLicense || (StartupScanSources.Count == 0);

        public void AddScanSource(ScanSource scanSource)
        {
            if (!CanAddScanSource || ScanSources.Contains(scanSource))
            {
                return;
            }
            // Only regular scan sources are watched for property changes, and string.Empty
            // subscribes to every property. The handler is attached before the add, so the source
            // is already watched when the add notification fires.
            PropertyChangedEventManager.AddHandler(scanSource, OnScanSourcePropertyChanged, string.Empty);
            ScanSources.Add(scanSource);
        }

        public void AddDiskScanSource(ScanSource scanSource)
        {
            if (!CanAddDiskScanSource || DiskScanSources.Contains(scanSource))
            {
                return;
            }
            DiskScanSources.Add(scanSource);
        }

        public void AddStartupScanSource(ScanSource scanSource)
        {
            if (!CanAddStartupScanSource || StartupScanSources.Contains(scanSource))
            {
                return;
            }
            StartupScanSources.Add(scanSource);
        }

        public void RemoveScanSource(ScanSource scanSource)
        {
            if (ScanSources.Remove(scanSource))
            {
                // The handler is detached only when the source was actually in the list.
                PropertyChangedEventManager.RemoveHandler(scanSource, OnScanSourcePropertyChanged, string.Empty);
            }
        }

        public void RemoveDiskScanSource(ScanSource scanSource)
        {
            DiskScanSources.Remove(scanSource);
        }

        public void RemoveStartupScanSource(ScanSource scanSource)
        {
            StartupScanSources.Remove(scanSource);
        }

        public void ClearStartupScanSources()
        {
            StartupScanSources.Clear();
        }

        public async Task HandleAsync(LicenseReloadedMessage message, CancellationToken cancellationToken)
        {
            if (!HasAdvancedLicense && (ScanSources.Count > 1))
            {
                // Keeps the first source and removes the rest.
                ScanSources.RemoveRange(ScanSources.Except(new[] { ScanSources[0] }).ToList());
            }
            if (!HasAdvancedLicense && (DiskScanSources.Count > 1))
            {
                DiskScanSources.RemoveRange(DiskScanSources.Except(new[] { DiskScanSources[0] }).ToList());
            }
            if (!HasAdvancedLicense && (StartupScanSources.Count > 1))
            {
                StartupScanSources.RemoveRange(StartupScanSources.Except(new[] { StartupScanSources[0] }).ToList());
            }
        }

        private void OnScanSourcePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // A property change on any watched source is reported as a change of ScanSources, with
            // no collection-change args.
            OnScanSourcesCollectionChanged(ScanSources, null);
        }

        private void OnScanSourcesCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            this.OnScanSourcesChanged(sender);
            // The CanAdd values depend on list counts, so bindings are refreshed after every
            // change.
            this.NotifyOfPropertyChange(nameof(CanAddScanSource));
            this.NotifyOfPropertyChange(nameof(CanAddDiskScanSource));
            this.NotifyOfPropertyChange(nameof(CanAddStartupScanSource));
        }

        private void OnScanSourcesChanged(object sender)
        {
            ScanSourcesChanged?.Invoke(sender, EventArgs.Empty);
        }
    }
}
