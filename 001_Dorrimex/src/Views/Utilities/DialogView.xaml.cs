using Zalrevel.Controls;

namespace Dorrimex.Views.Utilities
{
    /// <summary>
    /// Interaction logic for DialogView.xaml
    /// </summary>
    public partial class DialogView : DalnonexWindow
    {
        public DialogView()
        {
            InitializeComponent();
        }
    }
}
