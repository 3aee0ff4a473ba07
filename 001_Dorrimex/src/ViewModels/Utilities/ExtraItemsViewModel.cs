/*
 * Lets the user choose an action for each of a set of elements, plus a group selector that applies
 * one action to every deletable element. Each element is wrapped in an ElementWithAction, which
 * copies its display data and busy state and, for directories, counts exclusions per reason.
 * GroupExtraItemAction is derived from the per-item actions. While the screen is active, it
 * listens to each item's Action so the group value refreshes, and it mutes those refreshes while a
 * group change is being applied. ElementsToDelete then collects the elements marked Delete.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Dorrimex.Core;
using Dorrimex.Services.Interfaces;
using Caliburn.Micro;
using Dorrimex.Properties;

namespace Dorrimex.ViewModels.Utilities
{
    internal sealed class ExtraItemsViewModel : Screen
    {
        private readonly IWindowManager _windowManager;
        private readonly ICollector _collector;
        private bool _isGroupActionActive;

        public ExtraItemsViewModel() // For design only
        {
            DisplayName = Resources.ExtraItems_Title;
        }

        public ExtraItemsViewModel(IWindowManager windowManager, ICollector collector, IEnumerable<ElementBase> elements)
        {
            _windowManager = windowManager;
            _collector = collector;
            DisplayName = Resources.ExtraItems_Title;
            // OrderBy on a bool puts false first, so files come before folders, and because
            // OrderBy is stable the incoming order is kept within each group.
            Elements = new BindableCollection<ElementWithAction>(elements.Select(x => new ElementWithAction(x)).OrderBy(x => x.IsFolder));
            // The group selector is enabled when at least one element is not busy.
            IsEnabledGroupDeletionAction = Elements.Any(x => x.CanDelete);
            HasSingleItem = Elements.Count == 1;
        }

        public bool HasSingleItem { get; }

        public BindableCollection<ElementWithAction> Elements { get; }

        public bool IsEnabledGroupDeletionAction { get; }

        /// <summary>
        /// Different is left out because it only summarizes mixed choices for the group and is not
        /// a real per-item action.
        /// </summary>
        public ExtraItemAction[] DeletionActions => Enum.GetValues(typeof(ExtraItemAction)).Cast<ExtraItemAction>().Except(new[] { ExtraItemAction.Different }).ToArray();

        /// <summary>
        /// Includes Different so the group selector can display a mixed state; the setter ignores
        /// it if chosen.
        /// </summary>
        public ExtraItemAction[] GroupDeletionActions => Enum.GetValues(typeof(ExtraItemAction)).Cast<ExtraItemAction>().ToArray();

        public ExtraItemAction GroupExtraItemAction
        {
            get
            {
                var actionGroup = Elements.GroupBy(x => x.Action).ToList();
                // For example, actions Skip, Delete, Skip form two groups and give Different,
                // while all Skip gives Skip. An empty list forms zero groups and also gives
                // Different.
                return actionGroup.Count != 1 ? ExtraItemAction.Different : actionGroup[0].Key;
            }
            set
            {
                // Choosing Different, or a value every item already has, changes nothing and
                // raises no notification.
                if (value == ExtraItemAction.Different || Elements.All(x => x.Action == value))
                    return;

                // The flag stops OnElementActionChanged from raising a group notification for
                // every item changed; a single one is raised afterwards. Busy items keep their
                // action, so the getter may still return Different after this.
                _isGroupActionActive = true;
                Elements.Where(x => x.CanDelete).Apply(x => x.Action = value);
                _isGroupActionActive = false;
                NotifyOfPropertyChange(nameof(GroupExtraItemAction));
            }
        }

        public List<ElementBase> ElementsToDelete => Elements.Where(x => x.Action == ExtraItemAction.Delete).Select(x => x.Element).ToList();

        public void GoToExclusion(ElementWithAction element)
        {
            // Opens the exclusions dialog already filtered by the element's full name.
            var vm = new ExclusionsViewModel(_collector.Exclusions) { SearchString = element.FullName };
            vm.Search();
            _windowManager.ShowDialog(vm);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // PropertyChangedEventManager subscribes weakly and filters by the Action property
            // name. The handlers are added on activation and removed on deactivation.
            Elements.Apply(x => System.ComponentModel.PropertyChangedEventManager.AddHandler(x, OnElementActionChanged, nameof(x.Action)));
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            Elements.Apply(x => System.ComponentModel.PropertyChangedEventManager.RemoveHandler(x, OnElementActionChanged, nameof(x.Action)));
        }

        private void OnElementActionChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (_isGroupActionActive)
                return;
            NotifyOfPropertyChange(nameof(GroupExtraItemAction));
        }
    }

    internal class ElementWithAction : PropertyChangedBase
    {
        private ExtraItemAction _action;

        public ElementWithAction(ElementBase element)
        {
            Element = element;
            ExclusionReasonScores = new BindableCollection<ExclusionReasonScore>();
            Action = ExtraItemAction.Skip;
            FullName = element.FullName;
            IsFolder = element.IsDir;
            Icon = element.Icon;
            // An element whose operation is still in progress counts as busy and can never be
            // marked for deletion by the group selector.
            IsBusy = element.Status == OperationStatus.InProgress;
            CanDelete = !IsBusy;

            // Files get no exclusion scores; only directories are scored.
            if (element is FileElement)
                return;
            if (element is DirectoryElement dir)
            {
                // Exclusions are mapped to reasons by skip code and counted per reason id; for
                // example, exclusions mapping to reasons A, A and B give the scores (A, 2) and (B,
                // 1).
                var scores = dir.Exclusions.Select(x => ExclusionReason.FromSkipCode(x.SkipCode)).GroupBy(x => x.Id, (reasonId, reasons) => new ExclusionReasonScore(Framework.Enumeration.FromValue<ExclusionReason>(reasonId), reasons.LongCount()));
                ExclusionReasonScores.AddRange(scores);
            }
        }

        public ElementBase Element { get; }

        public ImageSource Icon { get; }

        public string FullName { get; }

        public bool IsFolder { get; }

        public bool IsBusy { get; }

        public bool CanDelete { get; }

        public BindableCollection<ExclusionReasonScore> ExclusionReasonScores { get; }

        public ExtraItemAction Action
        {
            get => _action;
            set
            {
                // Equal values are ignored, so the view model's handler only reacts to real
                // changes.
                if (value == _action) return;
                _action = value;
                NotifyOfPropertyChange(nameof(Action));
            }
        }
    }

    internal class ExclusionReasonScore
    {
        public ExclusionReasonScore(ExclusionReason reason, long count)
        {
            Reason = reason;
            Count = count;
        }

        public ExclusionReason Reason { get; }

        public long Count { get; }

        /// <summary>
        /// Formats as the reason, then " : ", then the count, for example a reason followed by " :
        /// 2".
        /// </summary>
        public override string ToString()
        {
            return $"{Reason} : {Count}";
        }
    }
}
