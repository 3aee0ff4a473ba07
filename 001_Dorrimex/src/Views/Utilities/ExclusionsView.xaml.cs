using Zalrevel.Controls;

namespace Dorrimex.Views.Utilities
{
    /// <summary>
    /// Interaction logic for ExclusionsView.xaml
    /// </summary>
    public partial class ExclusionsView : DalnonexWindow
    {
        public ExclusionsView()
        {
            InitializeComponent();
        }
    }
}
