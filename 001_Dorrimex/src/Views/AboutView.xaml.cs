using Zalrevel.Controls;

namespace Dorrimex.Views
{
    /// <summary>
    /// Interaction logic for AboutView.xaml
    /// </summary>
    public partial class AboutView : DalnonexWindow
    {
        /// <summary>
        /// Caliburn binds the TabControl named Items to the view model's Items.
        /// </summary>
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
