/*
 * Themed bar with a brush property and a list of extra controls. Code fills BottomLineItems, and
 * when the template is applied those controls are added to the template's PART_BottomLineItems
 * ItemsControl.
 */
namespace Dorrimex.Controls
{
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;

	[TemplatePart(Name = "PART_BottomLineItems", Type = typeof(ItemsControl))]
	public class DorrimexBar : Control
	{
		#region Dependency Properties
		public static readonly DependencyProperty DorrimexBrushProperty;
		#endregion

		#region Dependency Method

		static DorrimexBar()
		{
			// The brush property is registered here, in the static constructor, before the default
			// style key is overridden.
			DorrimexBrushProperty = DependencyProperty.Register("DorrimexBrush", typeof(Brush), typeof(DorrimexBar), new PropertyMetadata());

			DefaultStyleKeyProperty.OverrideMetadata(typeof(DorrimexBar), new FrameworkPropertyMetadata(typeof(DorrimexBar)));
		}

		#endregion

		#region Dependency Properties Accessors

		public Brush DorrimexBrush
		{
			get => (Brush)GetValue(DorrimexBrushProperty);
			set => SetValue(DorrimexBrushProperty, value);
		}
		#endregion
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			var itm = GetTemplateChild("PART_BottomLineItems");
			// If the template lacks that ItemsControl, the listed controls are not shown anywhere.
			if (!(itm is ItemsControl bottomLineItemsControl)) return;
			// The list is copied only at template application, so controls added to
			// BottomLineItems afterwards do not appear.
			BottomLineItems.ForEach(x => bottomLineItemsControl.Items.Add(x));
		}

		public List<Control> BottomLineItems { get; } = new List<Control>();
	}
}
