/*
 * Window code-behind that only initializes the components declared in XAML.
 */
using Zalrevel.Controls;

namespace Dorrimex.Views.Utilities
{
    public partial class UpgradeView : DalnonexWindow
    {
        public UpgradeView()
        {
            InitializeComponent();
        }
    }
}
