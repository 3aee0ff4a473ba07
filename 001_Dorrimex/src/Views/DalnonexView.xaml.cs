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
        /// The ListView named ListView shows the view model's Entries through an explicit binding:
        /// the view model has no ListView member for Caliburn to bind it to.
        /// </summary>
        public DalnonexView()
        {
            InitializeComponent();
        }
    }
}
