using System.Windows;
using Zalrevel.Controls;

namespace Dorrimex.Views.Utilities
{
    public partial class ExtraItemsView : DalnonexWindow
    {
        /// <summary>
        /// Asks what to do with the items of a deletion that need a decision.
        /// </summary>
        public ExtraItemsView()
        {
            InitializeComponent();
        }
    }
}
