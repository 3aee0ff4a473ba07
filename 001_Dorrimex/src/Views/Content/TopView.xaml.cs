using System.Windows.Controls;

namespace Dorrimex.Views.Content
{
    /// <summary>
    /// Interaction logic for TopView.xaml
    /// </summary>
    public partial class TopView : UserControl
    {
        public TopView()
        {
            InitializeComponent();
        }
    }
}
