/*
 * Shows, in a tab, the largest elements the collector has found, and lets the user choose the top
 * list type and the basis for size percentages. The design-time constructor lists a single dummy
 * file. The runtime constructor wraps the collector's TopElements in a collection view and sets
 * the defaults Top10 and Scan. Changing SelectedTop makes the collector rebuild its list, and that
 * happens inside a deferred refresh of the view.
 */
using System;
using System.Linq;
using System.Windows;
using Dorrimex.Core;
using Dorrimex.Core.Filters;
using Dorrimex.Core.Messages;
using Dorrimex.Enums;
using Dorrimex.Framework;
using Dorrimex.Framework.Licensing;
using Dorrimex.Properties;
using Dorrimex.Services.Interfaces;
using Caliburn.Micro;

namespace Dorrimex.ViewModels.Content
{
    internal sealed class TopViewModel : TabViewModel
    {
        public override System.Windows.Media.Geometry Icon { get; } = Application.Current.TryFindResource("Geometry.Tops") as System.Windows.Media.Geometry;

        public TopViewModel()
        {
            CollectionView = new ListCollectionViewEx(new BindableCollection<ElementBase>
            {
                FileElement.Dummy("C:\\Windows\\notepad.exe", 0)
            });

        }

        public TopViewModel(
            IEventAggregator eventAggregator,
            IWindowManager windowManager,
            ICollector collector,
            ILicense license,
            ISettingsService settings,
            INotificationService notificationService,
            FilterCollection filters)
            : base(eventAggregator, windowManager, collector, license, settings, notificationService, filters)
        {
            // BeforeRefreshAction hooks the base class's pre-refresh step into this view.
            CollectionView = new ListCollectionViewEx(collector.TopElements)
            {
                BeforeRefreshAction = CollectionViewExecuteBeforeRefresh
            };

            SelectedTop = TopType.Top10;
            PercentOf = SizePercentType.Scan;
        }

        /// <summary>
        /// This tab never reports itself as busy.
        /// </summary>
        public override bool TabIsBusy => false;

        /// <summary>
        /// Every TopType value except All, in enum declaration order; the array is rebuilt on each
        /// read.
        /// </summary>
        public TopType[] Tops => ((TopType[])Enum.GetValues(typeof(TopType)))
            .Except(new[]
            {
                TopType.All
            })
            .ToArray();

        private TopType _selectedTop;
        public TopType SelectedTop
        {
            get => _selectedTop;
            set
            {
                if (value == _selectedTop) return;
                _selectedTop = value;
                NotifyOfPropertyChange();

                // DeferRefresh batches the sort clear, cache clear and collector refresh into a
                // single view refresh when the using block ends.
                using (CollectionView.DeferRefresh())
                {
                    if (CollectionView.SortDescriptions.Any())
                    {
                        CollectionView.SortDescriptions.Clear();
                    }
                    // The cache is emptied before the collector refills the list, so no cached
                    // entries from the previous selection carry over.
                    FilteredCache.Clear();
                    // The selected TopType is passed to the collector as its integer value.
                    Collector.RefreshTop((int)SelectedTop, false, false);
                }
            }
        }


        public SizePercentType[] PercentOfTypes => (SizePercentType[])Enum.GetValues(typeof(SizePercentType));

        private SizePercentType _percentOf;
        public SizePercentType PercentOf
        {
            get => _percentOf;
            set
            {
                // Changing PercentOf only stores the value and notifies; it does not refresh the
                // view.
                if (value == _percentOf) return;
                _percentOf = value;
                NotifyOfPropertyChange();
            }
        }
    }
}
