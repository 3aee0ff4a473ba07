/*
 * Holds side panes as child screens that are all active together.
 */
using Dorrimex.ViewModels.Content.Pane;
using Caliburn.Micro;


namespace Dorrimex.ViewModels.Content
{
    internal sealed class PaneViewModel : Conductor<IScreen>.Collection.AllActive
    {
        public PaneViewModel()
        {

        }
    }
}
