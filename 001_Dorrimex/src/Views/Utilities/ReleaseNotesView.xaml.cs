/*
 * Window code-behind whose only work is loading its XAML-defined content.
 */
using Zalrevel.Controls;

namespace Dorrimex.Views.Utilities
{
    public partial class ReleaseNotesView : DalnonexWindow
    {
        public ReleaseNotesView()
        {
            InitializeComponent();
        }
    }
}
