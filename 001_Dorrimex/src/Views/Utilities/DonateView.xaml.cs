/*
 * Window code-behind whose only work is loading its XAML content.
 */
using Zalrevel.Controls;

namespace Dorrimex.Views.Utilities
{
    public partial class DonateView : DalnonexWindow
    {
        public DonateView()
        {
            InitializeComponent();
        }
    }
}
