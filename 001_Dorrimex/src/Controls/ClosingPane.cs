/*
 * Content host that a template button can close or reopen. Clicking PART_CloseButton flips
 * IsClosed, and the IsClosed change callback turns that into Collapsed or Visible, so setting
 * IsClosed from a binding hides or shows the pane the same way. ShowCloseButton and
 * CloseButtonStyle are only stored here for the template to read.
 */
namespace Dorrimex.Controls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;

	[TemplatePart(Name = "PART_CloseButton", Type = typeof(ButtonBase))]
	public class ClosingPane : ContentControl
	{
		#region Dependency Properties

		public static readonly DependencyProperty IsClosedProperty =
			DependencyProperty.Register("IsClosed", typeof(bool), typeof(ClosingPane),
				new PropertyMetadata(OnIsClosedChanged));

		public static readonly DependencyProperty CloseButtonStyleProperty =
			DependencyProperty.Register("CloseButtonStyle", typeof(Style), typeof(ClosingPane));

		public static readonly DependencyProperty ShowCloseButtonProperty =
			DependencyProperty.Register("ShowCloseButton", typeof(bool), typeof(ClosingPane), new PropertyMetadata(false));

		#endregion Dependency Properties

		#region Constructors

		static ClosingPane()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ClosingPane), new FrameworkPropertyMetadata(typeof(ClosingPane)));
		}

		#endregion Constructors

		#region Instance Properties

		public bool ShowCloseButton
		{
			get => (bool)GetValue(ShowCloseButtonProperty);
			set => SetValue(ShowCloseButtonProperty, value);
		}

		public bool IsClosed
		{
			get => (bool)GetValue(IsClosedProperty);
			set => SetValue(IsClosedProperty, value);
		}

		public Style CloseButtonStyle
		{
			get => (Style)GetValue(CloseButtonStyleProperty);
			set => SetValue(CloseButtonStyleProperty, value);
		}

		#endregion Instance Properties

		#region Instance Methods

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			var closeButton = GetTemplateChild("PART_CloseButton") as ButtonBase;
			// A template without a ButtonBase named PART_CloseButton still works, but the pane can
			// then only be closed through IsClosed.
			if (closeButton is null) return;

			// SetCurrentValue toggles the value without replacing a binding set on IsClosed, so a
			// bound view model still sees the change.
			closeButton.Click += (sender, args) => SetCurrentValue(IsClosedProperty, !IsClosed);
		}

		private static void OnIsClosedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Collapsed also removes the pane from layout, so it takes no space while closed.
			if (d is ClosingPane cp)
				cp.SetCurrentValue(VisibilityProperty, cp.IsClosed ? Visibility.Collapsed : Visibility.Visible);
		}

		#endregion Instance Methods
	}
}
