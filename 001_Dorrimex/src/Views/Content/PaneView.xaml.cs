using System.Windows.Controls;

namespace Dorrimex.Views.Content
{
    /// <summary>
    /// Interaction logic for PaneView.xaml
    /// </summary>
    public partial class PaneView : UserControl
    {
        public PaneView()
        {
            InitializeComponent();
        }
    }
}
