/*
 * Control code-behind that only loads the content declared in its XAML.
 */
using System.Windows.Controls;

namespace Dorrimex.Views.About
{
    public partial class LicenseView : UserControl
    {
        public LicenseView()
        {
            InitializeComponent();
        }
    }
}
