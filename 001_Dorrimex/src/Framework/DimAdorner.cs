/*
 * Dims an element by drawing a black rectangle at 40% opacity over its whole render size.
 * WindowManagerEx places it over a window's content while a modal dialog is open.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Dorrimex.Framework
{
    public class DimAdorner : Adorner
    {
        public DimAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            // Hit testing is off, so pointer input reaches the elements beneath instead of
            // stopping at the dim layer.
            IsHitTestVisible = false;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0",
            Justification = "Overridden base class method implementation.")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected override void OnRender(DrawingContext drawingContext)
        {
            Rect rect = new Rect(AdornedElement.RenderSize);
            var fillBrush = new SolidColorBrush(Colors.Black) {Opacity = 0.4};
            drawingContext.DrawRectangle(fillBrush, null, rect);
        }
    }
}
