using System.Windows.Controls;
using Zalrevel.Controls;

namespace Dorrimex.Views
{
    /// <summary>
    /// Interaction logic for DalnonexView.xaml
    /// </summary>
    public partial class DalnonexView : DalnonexWindow
    {
        /// <summary>
        /// Caliburn binds the ListView named ListView to the view model's ListView member.
        /// </summary>
        public DalnonexView()
        {
            InitializeComponent();
        }
    }
}
