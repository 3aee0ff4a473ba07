/*
 * Backs a filter pane with a grouped filter collection and bulk actions that check, uncheck,
 * expand or collapse groups and the filters inside them. CanManageFilterActions depends on both an
 * Advanced license edition and the IsBusy flag. Check and uncheck actions run through
 * DoGroupAction, which turns off the collection's change notifications while the action runs and
 * refreshes once afterwards. While the screen is active it listens for the collection's
 * FiltersChanged event and refreshes each group. When a license reload message arrives, filtering
 * is switched off unless the edition is Advanced.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Linq;
using Dorrimex.Core.Filters;
using Dorrimex.Core.Messages;
using Dorrimex.Framework;
using Dorrimex.Framework.Licensing;
using Dorrimex.Services.Interfaces;
using Caliburn.Micro;

namespace Dorrimex.ViewModels.Content.Pane
{
    internal sealed class FilterViewModel : Screen, IHandle<LicenseReloadedMessage>
    {
        private readonly ILicense _license;
        private bool _isBusy;

        /// <summary>
        /// This constructor resolves the filters from the IoC container and sets neither a license
        /// nor an event subscription.
        /// </summary>
        public FilterViewModel()
        {
            Filters = IoC.Get<IFilterService>().MakeUiCollection();
        }

        public FilterViewModel(
            FilterCollection filters,
            ILicense license,
            IEventAggregator eventAggregator)
        {
            // The subscription is what routes LicenseReloadedMessage to HandleAsync.
            eventAggregator.SubscribeOnPublishedThread(this);

            _license = license;
            Filters = filters;
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (value == _isBusy) return;
                _isBusy = value;
                NotifyOfPropertyChange();
                // CanManageFilterActions reads IsBusy, so its change is raised too and bindings
                // re-evaluate it.
                NotifyOfPropertyChange(nameof(CanManageFilterActions));
            }
        }
        public bool HasAdvancedLicense => _license.ProductEdition == ProductEdition.Advanced;
        public bool CanManageFilterActions => HasAdvancedLicense && !IsBusy;
        public FilterCollection Filters { get; }


        public async Task HandleAsync(LicenseReloadedMessage message, CancellationToken cancellationToken)
        {
            // Filtering is only ever switched off here; a reload to Advanced does not switch it
            // back on.
            if (!HasAdvancedLicense) Filters.IsEnabled = false;
            NotifyOfPropertyChange(nameof(HasAdvancedLicense));
            NotifyOfPropertyChange(nameof(CanManageFilterActions));
        }
        public void CheckAllGroup() => DoGroupAction(() => Filters.Apply(g => g.IsChecked = true));
        public void UncheckAllGroup() => DoGroupAction(() => Filters.Apply(g => g.IsChecked = false));
        /// <summary>
        /// Expand and collapse bypass DoGroupAction, so each group raises its own change
        /// notifications.
        /// </summary>
        public void ExpandAllGroup() => Filters.Apply(g => g.IsExpanded = true);
        public void CollapseAllGroup() => Filters.Apply(g => g.IsExpanded = false);
        public void CheckAllFilters(FilterElementContainer filter) => DoGroupAction(() => filter.Group.Filters.Apply(f => f.IsChecked = true));
        public void UncheckAllFilters(FilterElementContainer filter) => DoGroupAction(() => filter.Group.Filters.Apply(f => f.IsChecked = false));
        /// <summary>
        /// Unchecks every other filter in the container's group and leaves the given filter's own
        /// state as it was.
        /// </summary>
        public void UncheckAllFiltersExceptThis(FilterElementContainer filter) => DoGroupAction(() => filter.Group.Filters.Where(f => !Equals(f, filter)).Apply(ext => ext.IsChecked = false));
        /// <summary>
        /// Reset clears each group's own check but checks every filter inside it.
        /// </summary>
        public void ResetAllFilters() => DoGroupAction(() => Filters.Apply(g =>
        {
            g.IsChecked = false;
            g.Filters.Apply(f => f.IsChecked = true);
        }));

        public void ShowFilterSettings()
        {
            var vm = IoC.Get<SettingsViewModel>();
            // The settings dialog receives this view model's name as its list of screens to start
            // with.
            vm.CustomScreensInit = new[] { nameof(FilterViewModel) };
            IoC.Get<IWindowManager>().ShowDialog(vm);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            // Attaching here and detaching on deactivation means only an active pane reacts to
            // filter changes.
            Filters.FiltersChanged += OnFiltersChanged;
        }
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);
            Filters.FiltersChanged -= OnFiltersChanged;
        }

        private void OnFiltersChanged(object sender, EventArgs e)
        {
            foreach (var item in Filters)
            {
                item.Refresh();
            }
        }


        private void DoGroupAction(System.Action action)
        {
            // With notifications off, a bulk change over many filters does not raise one event per
            // filter; the single Refresh afterwards updates bindings once.
            Filters.IsNotifying = false;
            action.Invoke();
            Filters.IsNotifying = true;
            Filters.Refresh();
        }
    }
}
