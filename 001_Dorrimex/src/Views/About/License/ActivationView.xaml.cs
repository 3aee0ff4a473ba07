/*
 * Control code-behind that only loads the content declared in XAML.
 */
using System.Windows.Controls;

namespace Dorrimex.Views.About.License
{
    public partial class ActivationView : UserControl
    {
        public ActivationView()
        {
            InitializeComponent();
        }
    }
}
