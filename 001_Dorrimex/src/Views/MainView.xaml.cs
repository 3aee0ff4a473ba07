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
        /// The main window; Caliburn locates it from MainViewModel by name and binds it by convention.
        /// </summary>
        public MainView()
        {
            InitializeComponent();
        }
    }
}
