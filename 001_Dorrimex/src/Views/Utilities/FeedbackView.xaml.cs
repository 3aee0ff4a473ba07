using System.Windows.Controls;
using System.Windows.Input;
using Dorrimex.ViewModels.Utilities;
using Zalrevel.Controls;

namespace Dorrimex.Views.Utilities
{
    public partial class FeedbackView : DalnonexWindow
    {
        public FeedbackView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hands the key and the selected attachments to the view model (Delete removes them).
        /// </summary>
        private void OnAttachmentsPreviewKeyDown(object sender, KeyEventArgs e)
        {
            ((FeedbackViewModel)DataContext).PreviewKeyDown(e, ((ListBox)sender).SelectedItems);
        }
    }
}
