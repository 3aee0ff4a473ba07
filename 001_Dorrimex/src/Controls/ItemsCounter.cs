/*
 * Shows how many items a list holds and whether a filter hides some. Both counts share one change
 * callback that hides the whole control unless the total is above zero, and shows the filtered
 * count only when the shown count differs from the total. IsBusy, IsHighlighted and
 * ItemsCountVisibility are stored for the template and not changed here.
 */
namespace Dorrimex.Controls
{
	using System.Windows;
	using System.Windows.Controls;

	public class ItemsCounter : Control
	{
		#region Dependency Properties

		public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool),
			typeof(ItemsCounter));

		/// <summary>
		/// Nullable counts let a binding leave a count unknown; the callback below handles null
		/// explicitly.
		/// </summary>
		public static readonly DependencyProperty TotalItemsCountProperty =
			DependencyProperty.Register("TotalItemsCount", typeof(int?), typeof(ItemsCounter),
				new PropertyMetadata(CountChangedCallback));

		public static readonly DependencyProperty ActualItemsCountProperty =
			DependencyProperty.Register("ActualItemsCount", typeof(int?), typeof(ItemsCounter),
				new PropertyMetadata(CountChangedCallback));

		public static readonly DependencyProperty ItemsCountVisibilityProperty =
			DependencyProperty.Register("ItemsCountVisibility", typeof(Visibility), typeof(ItemsCounter));

		public static readonly DependencyProperty FilteredItemsCountVisibilityProperty =
			DependencyProperty.Register("FilteredItemsCountVisibility", typeof(Visibility), typeof(ItemsCounter));

		public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.Register(
			"IsHighlighted", typeof(bool), typeof(ItemsCounter));

		#endregion

		#region Properties
		public bool IsBusy
		{
			get => (bool)GetValue(IsBusyProperty);
			set => SetValue(IsBusyProperty, value);
		}

		public bool IsHighlighted
		{
			get => (bool)GetValue(IsHighlightedProperty);
			set => SetValue(IsHighlightedProperty, value);
		}

		public Visibility ItemsCountVisibility
		{
			get => (Visibility)GetValue(ItemsCountVisibilityProperty);
			set => SetValue(ItemsCountVisibilityProperty, value);
		}

		public Visibility FilteredItemsCountVisibility
		{
			get => (Visibility)GetValue(FilteredItemsCountVisibilityProperty);
			set => SetValue(FilteredItemsCountVisibilityProperty, value);
		}

		public int? TotalItemsCount
		{
			get => (int?)GetValue(TotalItemsCountProperty);
			set => SetValue(TotalItemsCountProperty, value);
		}

		public int? ActualItemsCount
		{
			get => (int?)GetValue(ActualItemsCountProperty);
			set => SetValue(ActualItemsCountProperty, value);
		}

		private static void CountChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The callback runs for either count, so both visibilities are recomputed from the
			// current pair each time.
			if (!(d is ItemsCounter me)) return;

			// A lifted comparison with null is false, so a null total collapses the control the
			// same as a total of 0.
			me.SetCurrentValue(VisibilityProperty, (me.TotalItemsCount > 0) ? Visibility.Visible : Visibility.Collapsed);
			// Null equals null, so two unknown counts hide the filtered count, while total 10 with
			// 4 shown, or total 10 with a null shown count, makes it visible.
			me.SetCurrentValue(FilteredItemsCountVisibilityProperty,
				me.TotalItemsCount != me.ActualItemsCount ? Visibility.Visible : Visibility.Collapsed);
		}

		#endregion

		#region Dependency Methods
		static ItemsCounter()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ItemsCounter), new FrameworkPropertyMetadata(typeof(ItemsCounter)));
		}
		#endregion
	}
}
