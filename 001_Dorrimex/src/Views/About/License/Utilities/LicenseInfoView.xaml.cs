/*
 * Window code-behind that does nothing beyond loading its XAML-defined content.
 */
using Zalrevel.Controls;

namespace Dorrimex.Views.About.License.Utilities
{
    public partial class LicenseInfoView : DalnonexWindow
    {
        public LicenseInfoView()
        {
            InitializeComponent();
        }
    }
}
