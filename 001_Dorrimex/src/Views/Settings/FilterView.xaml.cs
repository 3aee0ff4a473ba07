using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dorrimex.Views.Settings
{
    /// <summary>
    /// Interaction logic for FilterView.xaml
    /// </summary>
    public partial class FilterView : UserControl
    {
        public FilterView()
        {
            InitializeComponent();
        }

        // The search text and the list's selection are handed to the view model's actions here:
        // Message.Attach arguments cannot name another element's property.
        private void OnSearch(object sender, RoutedEventArgs e) =>
            ((ViewModels.Settings.FilterViewModel)DataContext).Filter(((TextBox)sender).Text);

        private void OnFiltersKeyDown(object sender, KeyEventArgs e) =>
            ((ViewModels.Settings.FilterViewModel)DataContext).PreviewKeyDown(e, ((ListBox)sender).SelectedItems, "Filters");
    }
}
