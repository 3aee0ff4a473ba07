using System.Windows;
using Zalrevel.Controls;

namespace Dorrimex.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : DalnonexWindow
    {
        /// <summary>
        /// Empty window that Caliburn locates from the view model with the matching name.
        /// </summary>
        public MainView()
        {
            InitializeComponent();
        }
    }
}
