/*
 * Attached properties that let an element carry icon settings: geometry, viewbox and canvas sizes,
 * opacity, placement, margin, alignment and a converter of states. Only two kinds of change do
 * anything here. Setting States on a Path binds its Fill to the State value of the nearest
 * ButtonBase ancestor through that converter. Setting any of the four size properties arranges
 * that, when the element loads, a width or height given on only one side is copied to the other.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Shapes;

namespace Zalrevel.Behaviors
{
	public static class Icon
	{
		/// <summary>
		/// Geometry, Opacity, Location, Margin and VerticalAlignment have no change callback, so
		/// setting them triggers nothing in this class.
		/// </summary>
		public static readonly DependencyProperty GeometryProperty = DependencyProperty.RegisterAttached("Geometry", typeof(System.Windows.Media.Geometry), typeof(Icon));
		/// <summary>
		/// All four size properties default to 16.0 and share OnCanvasViewboxChanged, which defers
		/// their pairing until the element's Loaded event.
		/// </summary>
		public static readonly DependencyProperty ViewboxWidthProperty = DependencyProperty.RegisterAttached("ViewboxWidth", typeof(double), typeof(Icon), new PropertyMetadata(16.0, OnCanvasViewboxChanged));
		public static readonly DependencyProperty ViewboxHeightProperty = DependencyProperty.RegisterAttached("ViewboxHeight", typeof(double), typeof(Icon), new PropertyMetadata(16.0, OnCanvasViewboxChanged));
		public static readonly DependencyProperty CanvasWidthProperty = DependencyProperty.RegisterAttached("CanvasWidth", typeof(double), typeof(Icon), new PropertyMetadata(16.0, OnCanvasViewboxChanged));
		public static readonly DependencyProperty CanvasHeightProperty = DependencyProperty.RegisterAttached("CanvasHeight", typeof(double), typeof(Icon), new PropertyMetadata(16.0, OnCanvasViewboxChanged));
		public static readonly DependencyProperty OpacityProperty = DependencyProperty.RegisterAttached("Opacity", typeof(double), typeof(Icon), new PropertyMetadata(1.0));
		/// <summary>
		/// Null by default; the callback acts only when the target is a Path.
		/// </summary>
		public static readonly DependencyProperty StatesProperty = DependencyProperty.RegisterAttached("States", typeof(IValueConverter), typeof(Icon), new PropertyMetadata(null, OnStatesChanged));
		public static readonly DependencyProperty LocationProperty = DependencyProperty.RegisterAttached("Location", typeof(IconLocation), typeof(Icon), new PropertyMetadata(IconLocation.Left));
		public static readonly DependencyProperty MarginProperty = DependencyProperty.RegisterAttached("Margin", typeof(Thickness), typeof(Icon));
		public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.RegisterAttached("VerticalAlignment", typeof(VerticalAlignment), typeof(Icon), new PropertyMetadata(VerticalAlignment.Center));

		public static double GetOpacity(DependencyObject obj) => (double)obj.GetValue(OpacityProperty);

		public static void SetOpacity(DependencyObject obj, double value) => obj.SetValue(OpacityProperty, value);

		public static System.Windows.Media.Geometry GetGeometry(DependencyObject obj) => (System.Windows.Media.Geometry)obj.GetValue(GeometryProperty);

		public static void SetGeometry(DependencyObject obj, System.Windows.Media.Geometry value) => obj.SetValue(GeometryProperty, value);

		public static double GetViewboxWidth(DependencyObject obj) => (double)obj.GetValue(ViewboxWidthProperty);

		public static void SetViewboxWidth(DependencyObject obj, double value) => obj.SetValue(ViewboxWidthProperty, value);

		public static double GetViewboxHeight(DependencyObject obj) => (double)obj.GetValue(ViewboxHeightProperty);

		public static void SetViewboxHeight(DependencyObject obj, double value) => obj.SetValue(ViewboxHeightProperty, value);

		public static double GetCanvasWidth(DependencyObject obj) => (double)obj.GetValue(CanvasWidthProperty);

		public static void SetCanvasWidth(DependencyObject obj, double value) => obj.SetValue(CanvasWidthProperty, value);

		public static double GetCanvasHeight(DependencyObject obj) => (double)obj.GetValue(CanvasHeightProperty);

		public static void SetCanvasHeight(DependencyObject obj, double value) => obj.SetValue(CanvasHeightProperty, value);

		public static IValueConverter GetStates(DependencyObject obj) => (IValueConverter)obj.GetValue(StatesProperty);

		public static void SetStates(DependencyObject obj, IValueConverter value) => obj.SetValue(StatesProperty, value);

		public static IconLocation GetLocation(DependencyObject obj) => (IconLocation)obj.GetValue(LocationProperty);

		public static void SetLocation(DependencyObject obj, IconLocation value) => obj.SetValue(LocationProperty, value);

		public static Thickness GetMargin(DependencyObject obj) => (Thickness)obj.GetValue(MarginProperty);

		public static void SetMargin(DependencyObject obj, Thickness value) => obj.SetValue(MarginProperty, value);

		public static VerticalAlignment GetVerticalAlignment(DependencyObject obj) => (VerticalAlignment)obj.GetValue(VerticalAlignmentProperty);

		public static void SetVerticalAlignment(DependencyObject obj, VerticalAlignment value) => obj.SetValue(VerticalAlignmentProperty, value);

		private static void OnStatesChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
		{
			// A non-Path target keeps the converter value but gets no Fill binding.
			if (dependencyObject is not Path path)
				return;

			// An already loaded Path gets its binding at once and no load or unload handlers.
			// Otherwise the binding follows the element's lifetime: it is cleared on each Unloaded
			// and rebuilt on each Loaded.
			if (path.IsLoaded)
			{
				AssignBinding(path);
			}
			else
			{
				path.Unloaded += (sender, args) =>
				{
					if (sender is not Path path)
						return;

					// Until the next Loaded, Fill falls back to whatever value applies without the
					// binding.
					BindingOperations.ClearBinding(path, Path.FillProperty);
				};

				path.Loaded += (sender, args) =>
				{
					if (sender is not Path path)
						return;

					// GetStates is read at load time, so the converter in effect then is the one
					// used.
					AssignBinding(path);
				};
			}
		}

		private static void OnCanvasViewboxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Setting a size property inside the Loaded handler calls back into this method.
			// Removing the handler before adding it keeps one subscription per element however
			// often this runs.
			if (d is not FrameworkElement frameworkElement)
				return;

			// Unassign / reassign event in case the property is re-assigned.
			frameworkElement.Loaded -= OnFrameworkElementLoaded;
			frameworkElement.Loaded += OnFrameworkElementLoaded;
		}

		private static void OnFrameworkElementLoaded(object sender, RoutedEventArgs e)
		{
			if (sender is not FrameworkElement frameworkElement)
				return;

			object viewboxWidth = frameworkElement.GetValue(ViewboxWidthProperty);
			object viewboxHeight = frameworkElement.GetValue(ViewboxHeightProperty);
			object canvasWidth = frameworkElement.GetValue(CanvasWidthProperty);
			object canvasHeight = frameworkElement.GetValue(CanvasHeightProperty);

			// Boxed values are compared by reference, so a value counts as default only when
			// GetValue returns the metadata's own default object. A value explicitly set to 16.0
			// is a separate boxed object and counts as set.
			bool viewboxWidthIsDefaultValue = viewboxWidth == ViewboxWidthProperty.DefaultMetadata.DefaultValue;
			bool viewboxHeightIsDefaultValue = viewboxHeight == ViewboxHeightProperty.DefaultMetadata.DefaultValue;
			bool canvasWidthIsDefaultValue = canvasWidth == CanvasWidthProperty.DefaultMetadata.DefaultValue;
			bool canvasHeightIsDefaultValue = canvasHeight == CanvasHeightProperty.DefaultMetadata.DefaultValue;

			// Each dimension is paired on its own. A size set on only one of canvas or viewbox is
			// copied to the other: CanvasWidth 24 with ViewboxWidth unset gives ViewboxWidth 24.
			// When both or neither are set, nothing changes.
			if (viewboxWidthIsDefaultValue && !canvasWidthIsDefaultValue)
				frameworkElement.SetValue(ViewboxWidthProperty, canvasWidth);
			else if (canvasWidthIsDefaultValue && !viewboxWidthIsDefaultValue)
				frameworkElement.SetValue(CanvasWidthProperty, viewboxWidth);

			if (viewboxHeightIsDefaultValue && !canvasHeightIsDefaultValue)
			{
				frameworkElement.SetValue(ViewboxHeightProperty, canvasHeight);
			}
			else if (canvasHeightIsDefaultValue && !viewboxHeightIsDefaultValue)
			{
				frameworkElement.SetValue(CanvasHeightProperty, viewboxHeight);
			}
		}

		/// <summary>
		/// SetBinding replaces any earlier Fill binding on the path, so calling this again on each
		/// Loaded does not stack bindings.
		/// </summary>
		internal static void AssignBinding(Path path)
		{
			var binding = new Binding
			{
				Path = new PropertyPath(StateBehavior.StateProperty),
				Converter = GetStates(path),
				RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ButtonBase), 1)
			};
			path.SetBinding(Shape.FillProperty, binding);
		}
	}
}
