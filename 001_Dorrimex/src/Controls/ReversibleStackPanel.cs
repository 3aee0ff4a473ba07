/*
 * Stack panel that can lay out its children last-first. Measuring is left to StackPanel; only the
 * arrange pass changes, walking the children in reverse when ReverseOrder is set.
 */
namespace Dorrimex.Controls
{
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;

	internal class ReversibleStackPanel : StackPanel
	{
		public static readonly DependencyProperty ReverseOrderProperty =
			DependencyProperty.Register("ReverseOrder", typeof(bool), typeof(ReversibleStackPanel),
				new PropertyMetadata(false));

		public bool ReverseOrder
		{
			get => (bool)GetValue(ReverseOrderProperty);
			set => SetValue(ReverseOrderProperty, value);
		}

		protected override Size ArrangeOverride(Size arrangeSize)
		{
			double itemWidth = 0.0, itemHeight = 0.0;

			// Only the placement order changes; InternalChildren keeps its order, so z-order and
			// focus order stay as declared.
			foreach (var child in ReverseOrder ?
				InternalChildren.Cast<UIElement>().Reverse() :
				InternalChildren.Cast<UIElement>())
			{
				Size realdesiredSize;
				if (Orientation == Orientation.Horizontal)
				{
					// Each child gets its desired width but is stretched to at least the panel's
					// height; the vertical branch does the same across the width.
					realdesiredSize = new Size(child.DesiredSize.Width, System.Math.Max(arrangeSize.Height, child.DesiredSize.Height));
					child.Arrange(new Rect(new Point(itemWidth, itemHeight), realdesiredSize));
					itemWidth += realdesiredSize.Width;
				}
				else
				{
					realdesiredSize = new Size(System.Math.Max(arrangeSize.Width, child.DesiredSize.Width), child.DesiredSize.Height);
					child.Arrange(new Rect(new Point(itemWidth, itemHeight), realdesiredSize));
					itemHeight += realdesiredSize.Height;
				}
			}

			// With children 30 and 50 wide, horizontal and reversed, the second sits at x 0, the
			// first at x 50, and the panel reports width 80 at the full given height.
			return Orientation == Orientation.Horizontal ? new Size(itemWidth, arrangeSize.Height) : new Size(arrangeSize.Width, itemHeight);
		}
	}
}
