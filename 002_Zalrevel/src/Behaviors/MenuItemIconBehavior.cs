/*
 * Stores two attached properties, a Thickness named Margin and a VerticalAlignment, with no change
 * callback. Nothing in this class applies them to any element.
 */
using System.Windows;

namespace Zalrevel.Behaviors
{
	public static class MenuItemIconBehavior
	{
		/// <summary>
		/// Margin has no explicit default, so it reads as a zero Thickness; VerticalAlignment
		/// defaults to Center.
		/// </summary>
		public static readonly DependencyProperty MarginProperty = DependencyProperty.RegisterAttached("Margin", typeof(Thickness), typeof(MenuItemIconBehavior));
		public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.RegisterAttached("VerticalAlignment", typeof(VerticalAlignment), typeof(MenuItemIconBehavior), new PropertyMetadata(VerticalAlignment.Center));

		public static Thickness GetMargin(DependencyObject obj) => (Thickness)obj.GetValue(MarginProperty);

		public static void SetMargin(DependencyObject obj, Thickness value) => obj.SetValue(MarginProperty, value);

		public static VerticalAlignment GetVerticalAlignment(DependencyObject obj) => (VerticalAlignment)obj.GetValue(VerticalAlignmentProperty);

		public static void SetVerticalAlignment(DependencyObject obj, VerticalAlignment value) => obj.SetValue(VerticalAlignmentProperty, value);
	}
}
