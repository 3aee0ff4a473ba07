/*
 * Makes a MenuItem act like a radio button when its SelectionType is RadioButton. An Unchecked
 * handler sets IsChecked back to true whenever the item is highlighted, so an uncheck made on the
 * highlighted item, as by clicking it, is undone. Unchecks made while the item is not highlighted
 * stay.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zalrevel.Behaviors
{
	public static class MenuItemSelectionBehavior
	{
		/// <summary>
		/// The callback runs only on a change, so items left at the default CheckBox never get the
		/// handler. Switching back to CheckBox removes it.
		/// </summary>
		public static readonly DependencyProperty SelectionTypeProperty = DependencyProperty.RegisterAttached("SelectionType", typeof(MenuItemSelectionType), typeof(MenuItemSelectionBehavior), new PropertyMetadata(MenuItemSelectionType.CheckBox, OnSelectionTypeChanged));

		public static MenuItemSelectionType GetSelectionType(DependencyObject obj) => (MenuItemSelectionType)obj.GetValue(SelectionTypeProperty);

		public static void SetSelectionType(DependencyObject obj, MenuItemSelectionType value) => obj.SetValue(SelectionTypeProperty, value);

		private static void OnSelectionTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
		{
			if (sender is not MenuItem menuItem)
				return;

			MenuItemSelectionType selectionType = (MenuItemSelectionType) args.NewValue;

			if (selectionType is MenuItemSelectionType.RadioButton)
				menuItem.Unchecked += RadioButtonOnUnchecked;

			if (selectionType is MenuItemSelectionType.CheckBox)
				menuItem.Unchecked -= RadioButtonOnUnchecked;
		}

		private static void RadioButtonOnUnchecked(object sender, RoutedEventArgs routedEventArgs)
		{
			if (sender is not MenuItem menuItem || !menuItem.IsHighlighted)
				return;

			menuItem.IsChecked = true;
		}
	}
}
