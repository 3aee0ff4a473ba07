/*
 * Window code-behind that does nothing beyond loading the content declared in XAML.
 */
using Zalrevel.Controls;

namespace Dorrimex.Views.Utilities
{
    public partial class ThirdPartyNoticesView : DalnonexWindow
    {
        public ThirdPartyNoticesView()
        {
            InitializeComponent();
        }
    }
}
