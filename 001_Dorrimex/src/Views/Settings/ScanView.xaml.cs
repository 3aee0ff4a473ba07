using System.Windows.Controls;

namespace Dorrimex.Views.Settings
{
    /// <summary>
    /// Interaction logic for ScanView.xaml
    /// </summary>
    public partial class ScanView : UserControl
    {
        public ScanView()
        {
            InitializeComponent();
        }
    }
}
