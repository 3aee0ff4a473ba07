using Zalrevel.Controls;

namespace Dorrimex.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : DalnonexWindow
    {
        /// <summary>
        /// Caliburn binds the TabControl named Items to the view model's Items.
        /// </summary>
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
