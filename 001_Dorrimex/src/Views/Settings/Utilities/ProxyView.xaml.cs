using Zalrevel.Controls;

namespace Dorrimex.Views.Settings.Utilities
{
    /// <summary>
    /// Interaction logic for ProxyView.xaml
    /// </summary>
    public partial class ProxyView : DalnonexWindow
    {
        public ProxyView()
        {
            InitializeComponent();
        }
    }
}
