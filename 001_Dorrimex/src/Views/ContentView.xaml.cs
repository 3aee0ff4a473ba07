using Zalrevel.Controls;

namespace Dorrimex.Views
{
    /// <summary>
    /// Interaction logic for ContentView.xaml
    /// </summary>
    public partial class ContentView : DalnonexWindow
    {
        /// <summary>
        /// Results window: the tabs, the side pane, the disk and recycle bin summary.
        /// </summary>
        public ContentView()
        {
            InitializeComponent();
        }
    }
}
