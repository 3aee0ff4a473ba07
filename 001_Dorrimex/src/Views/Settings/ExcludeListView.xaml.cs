using System.Windows.Controls;

namespace Dorrimex.Views.Settings
{
    /// <summary>
    /// Interaction logic for ExcludeListView.xaml
    /// </summary>
    public partial class ExcludeListView : UserControl
    {
        public ExcludeListView()
        {
            InitializeComponent();
        }
    }
}
