using System.Windows.Controls;

namespace Dorrimex.Views.Settings
{
    /// <summary>
    /// Interaction logic for AdvancedView.xaml
    /// </summary>
    public partial class AdvancedView : UserControl
    {
        public AdvancedView()
        {
            InitializeComponent();
        }
    }
}
