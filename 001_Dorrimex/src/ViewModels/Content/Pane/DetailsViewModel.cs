/*
 * Turns the current selection into one object for a details pane to bind to: a NoneSelected
 * placeholder when nothing is selected, a ManySelected summary when several are, or the single
 * element itself. Item is recomputed only in the constructor and in SetItems, which replaces the
 * whole collection first.
 */
using System.Collections.Generic;
using System.Linq;
using Dorrimex.Core;
using Dorrimex.Enums;
using Dorrimex.Framework;
using Caliburn.Micro;

namespace Dorrimex.ViewModels.Content.Pane
{
    internal sealed class DetailsViewModel : Screen, IItemsPane
    {
        public DetailsViewModel()
        {
            Items = new BindableCollection<ElementBase>();
            // Calling it here sets Item to a NoneSelected placeholder at construction, so Item is
            // not null before the first SetItems.
            UpdateItem();
        }
        public object Item { get; private set; }
        public BindableCollection<ElementBase> Items { get; }


        public void SetItems(IEnumerable<ElementBase> items)
        {
            Items.Clear();
            Items.AddRange(items);
            UpdateItem();
        }


        /// <summary>
        /// Chooses by count: 0 items gives NoneSelected, 2 or more give ManySelected over the whole
        /// collection, and exactly 1 gives that element.
        /// </summary>
        private void UpdateItem()
        {
            object item;
            if (!Items.Any())
            {
                item = new NoneSelected();
            }
            else if (Items.Count > 1)
            {
                item = new ManySelected(Items);
            }
            else
            {
                item = Items.First();
            }

            Item = item;
            NotifyOfPropertyChange(nameof(Item));
        }
    }

    internal sealed class ManySelected : PropertyChangedBase
    {
        /// <summary>
        /// Values are read once here; for example two elements of 1,000 and 3,000 bytes give
        /// SelectedCount 2 and Size 4,000, formatted in kB.
        /// </summary>
        public ManySelected(ICollection<ElementBase> items)
        {
            SelectedCount = items.Count;
            Size = items.Sum(x => x.Size);
            FormattedSize = Size.ToFileSize(opt:UnitSizeType.kB);
        }

        public long SelectedCount { get; }
        public long Size { get; }
        public string FormattedSize { get; }
    }

    internal sealed class NoneSelected : PropertyChangedBase { }
}
