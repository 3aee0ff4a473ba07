/*
 * Stores two attached properties, a ControlTemplate and a string, with no default value and no
 * change callback. Nothing in this class applies them to an element; any use lies with the code
 * that reads them.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zalrevel.Behaviors
{
	public static class ItemsControlBehavior
	{
		/// <summary>
		/// Neither property is limited to ItemsControl targets; any DependencyObject can hold them.
		/// </summary>
		public static readonly DependencyProperty EmptyStateTemplateProperty = DependencyProperty.RegisterAttached("EmptyStateTemplate", typeof(ControlTemplate), typeof(ItemsControlBehavior));
		public static readonly DependencyProperty EmptyStateTextProperty = DependencyProperty.RegisterAttached("EmptyStateText", typeof(string), typeof(ItemsControlBehavior));

		public static ControlTemplate GetEmptyStateTemplate(DependencyObject obj) => (ControlTemplate)obj.GetValue(EmptyStateTemplateProperty);

		public static void SetEmptyStateTemplate(DependencyObject obj, ControlTemplate value) => obj.SetValue(EmptyStateTemplateProperty, value);

		public static string GetEmptyStateText(DependencyObject obj) => (string)obj.GetValue(EmptyStateTextProperty);

		public static void SetEmptyStateText(DependencyObject obj, string value) => obj.SetValue(EmptyStateTextProperty, value);
	}
}
