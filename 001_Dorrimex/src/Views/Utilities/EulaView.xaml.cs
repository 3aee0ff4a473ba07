/*
 * Window code-behind that does nothing beyond loading its XAML markup.
 */
using Zalrevel.Controls;

namespace Dorrimex.Views.Utilities
{
    public partial class EulaView : DalnonexWindow
    {
        public EulaView()
        {
            InitializeComponent();
        }
    }
}
