using System.Windows;
using Zalrevel.Controls;

namespace Dorrimex.Views.Utilities
{
    public partial class ExtraItemsView : DalnonexWindow
    {
        /// <summary>
        /// Empty window that Caliburn locates from the view model with the matching name.
        /// </summary>
        public ExtraItemsView()
        {
            InitializeComponent();
        }
    }
}
