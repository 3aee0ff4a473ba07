/*
 * Control code-behind that only initializes the components declared in XAML.
 */
using System.Windows.Controls;

namespace Dorrimex.Views.About.License
{
    public partial class InformationView : UserControl
    {
        public InformationView()
        {
            InitializeComponent();
        }
    }
}
