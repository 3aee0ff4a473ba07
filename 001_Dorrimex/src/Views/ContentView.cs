using Zalrevel.Controls;

namespace Dorrimex.Views
{
    /// <summary>
    /// Interaction logic for ContentView.xaml
    /// </summary>
    public partial class ContentView : DalnonexWindow
    {
        /// <summary>
        /// Empty window that Caliburn locates from the view model with the matching name.
        /// </summary>
        public ContentView()
        {
            InitializeComponent();
        }
    }
}
