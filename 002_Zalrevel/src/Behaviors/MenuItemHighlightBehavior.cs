/*
 * Recolours a MenuItem's icon while IsHighlighted is true. The callback finds a Path inside the
 * item's Icon, paints it white and keeps the previous Fill in the Path's Tag. When the property
 * turns false, it restores that Fill.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Zalrevel.Extensions;

namespace Zalrevel.Behaviors
{
	public static class MenuItemHighlightBehavior
	{
		public static readonly DependencyProperty HighlightBrushProperty = DependencyProperty.RegisterAttached("HighlightBrush", typeof(Brush), typeof(MenuItemHighlightBehavior));
		public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.RegisterAttached("IsHighlighted", typeof(bool), typeof(MenuItemHighlightBehavior), new PropertyMetadata(OnIsHighlightedChanged));

		public static Brush GetHighlightBrush(DependencyObject d) => (Brush)d.GetValue(HighlightBrushProperty);

		public static void SetHighlightBrush(DependencyObject obj, Brush value) => obj.SetValue(HighlightBrushProperty, value);

		public static bool GetIsHighlighted(DependencyObject obj) => (bool)obj.GetValue(IsHighlightedProperty);

		public static void SetIsHighlighted(DependencyObject obj, bool value) => obj.SetValue(IsHighlightedProperty, value);

		private static void OnIsHighlightedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is not MenuItem menuItem)
				return;

			SolidColorBrush solidColorBrush = Brushes.White;
			bool isHighlighted = e.NewValue is bool isHighlighte && isHighlighte;
			// Nothing happens when the Icon is not a FrameworkElement or FindVisualChild yields no
			// Path.
			Path path = (menuItem.Icon as FrameworkElement)?.FindVisualChild<Path>();

			if (path is null)
				return;

			if (isHighlighted)
			{
				// Tag serves as storage for the original Fill, so any other value in it is
				// overwritten while highlighted. Restoring happens only if Tag still holds a
				// Brush.
				path.Tag = path.Fill;
				path.Fill = solidColorBrush;
			}
			else if (path.Tag is Brush oldFill)
			{
				path.Fill = oldFill;
				path.Tag = null;
			}
		}
	}
}
