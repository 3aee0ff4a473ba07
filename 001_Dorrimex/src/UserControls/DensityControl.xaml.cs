/*
 * Code-behind for a WPF user control that exposes one bindable ItemsControl, ManagedControl, for
 * its markup to work on; the constructor only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;
using Zalrevel;
using Zalrevel.Extensions;

namespace Dorrimex.UserControls
{
 	/// <summary>
	/// Interaction logic for DensityControl.xaml
	/// </summary>
	public partial class DensityControl
	{
        /// <summary>
        /// Registered with no metadata, so the default value is null.
        /// </summary>
        public static readonly DependencyProperty ManagedControlProperty =
            DependencyProperty.Register("ManagedControl", typeof(ItemsControl), typeof(DensityControl));

        public ItemsControl ManagedControl
        {
            get => (ItemsControl)GetValue(ManagedControlProperty);
            set => SetValue(ManagedControlProperty, value);
        }

        public DensityControl()
        {
            InitializeComponent();
        }
	}
}
