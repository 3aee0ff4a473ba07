/*
 * Declares a pane contract whose single method takes a sequence of elements.
 */
using Dorrimex.Core;
using System.Collections.Generic;

namespace Dorrimex.ViewModels.Content.Pane
{
    interface IItemsPane
    {
        void SetItems(IEnumerable<ElementBase> items);
    }
}
