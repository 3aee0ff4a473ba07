using Zalrevel.Controls;

namespace Dorrimex.Views.Content.Utilities
{
    /// <summary>
    /// Interaction logic for ReadyToDeleteView.xaml
    /// </summary>
    public partial class ReadyToDeleteView : DalnonexWindow
    {
        public ReadyToDeleteView()
        {
            InitializeComponent();
        }
    }
}
