/*
 * Control code-behind whose only work is loading its XAML content.
 */
using System.Windows.Controls;

namespace Dorrimex.Views.About.License
{
    public partial class CongratsView : UserControl
    {
        public CongratsView()
        {
            InitializeComponent();
        }
    }
}
