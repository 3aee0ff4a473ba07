/*
 * Control code-behind that does nothing beyond loading its XAML markup.
 */
using System.Windows.Controls;

namespace Dorrimex.Views.About
{
    public partial class DescriptionView : UserControl
    {
        public DescriptionView()
        {
            InitializeComponent();
        }
    }
}
