using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dorrimex.Views.Settings
{
    /// <summary>
    /// Interaction logic for ExcludeListView.xaml
    /// </summary>
    public partial class ExcludeListView : UserControl
    {
        public ExcludeListView()
        {
            InitializeComponent();
        }

        // The search text and the list's selection are handed to the view model's actions here,
        // with the list's name from the element's Tag: Message.Attach arguments cannot name another
        // element's property.
        private void OnSearch(object sender, RoutedEventArgs e) =>
            ((ViewModels.Settings.ExcludeListViewModel)DataContext).Filter(((TextBox)sender).Text, (string)((FrameworkElement)sender).Tag);

        private void OnListKeyDown(object sender, KeyEventArgs e) =>
            ((ViewModels.Settings.ExcludeListViewModel)DataContext).PreviewKeyDown(e, ((ListBox)sender).SelectedItems, (string)((ListBox)sender).Tag);
    }
}
