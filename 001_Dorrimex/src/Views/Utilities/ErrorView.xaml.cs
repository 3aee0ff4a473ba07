/*
 * Window code-behind that only initializes the components declared in XAML.
 */
using Zalrevel.Controls;

namespace Dorrimex.Views.Utilities
{
    public partial class ErrorView : DalnonexWindow
    {
        public ErrorView()
        {
            InitializeComponent();
        }
    }
}
