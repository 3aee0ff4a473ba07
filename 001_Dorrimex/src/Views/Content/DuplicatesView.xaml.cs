using System.Windows.Controls;

namespace Dorrimex.Views.Content
{
    /// <summary>
    /// Interaction logic for DuplicatesView.xaml
    /// </summary>
    public partial class DuplicatesView : UserControl
    {
        public DuplicatesView()
        {
            InitializeComponent();
        }
    }
}
