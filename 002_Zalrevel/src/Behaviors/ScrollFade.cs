/*
 * Builds black-to-transparent gradient brushes, stored in the VerticalBrush and HorizontalBrush
 * attached properties, that turn transparent at each edge of a ScrollViewer where content lies
 * beyond the viewport. Setting Enable to true subscribes to ScrollChanged and builds both brushes
 * at once. After that, ScrollViewerOnScrollChanged rebuilds them only near the scroll ends or when
 * the extent changes. Turning Enable off unsubscribes and stores brushes with no fade. FadeAmount
 * sets how far each fade reaches, as a fraction of the brush length, and changing it rebuilds both
 * brushes while enabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zalrevel.Behaviors
{
    public static class ScrollFade
    {
        public static readonly DependencyProperty EnableProperty =
          DependencyProperty.RegisterAttached("Enable", typeof(bool), typeof(ScrollFade),
                                              new PropertyMetadata(false, new PropertyChangedCallback(EnableScrollFadeCallback)));

        /// <summary>
        /// The default is solid black from top to bottom, with no fade, until Enable builds a real
        /// brush. This one default instance is shared by every ScrollViewer that has not set its
        /// own.
        /// </summary>
        public static readonly DependencyProperty VerticalBrushProperty =
             DependencyProperty.RegisterAttached("VerticalBrush", typeof(GradientBrush), typeof(ScrollFade),
                                                 new PropertyMetadata(new LinearGradientBrush(Colors.Black, Colors.Black, new Point(0.5, 0), new Point(0.5, 1))));

        public static readonly DependencyProperty HorizontalBrushProperty =
            DependencyProperty.RegisterAttached("HorizontalBrush", typeof(GradientBrush), typeof(ScrollFade), new PropertyMetadata(new LinearGradientBrush(Colors.Black, Colors.Black, new Point(0, 0.5), new Point(1, 0.5))));

        /// <summary>
        /// Fraction of the brush length each fade covers. At the default of 0.1, the edge ramps
        /// from transparent to black over the outer 10 percent.
        /// </summary>
        public static readonly DependencyProperty FadeAmountProperty =
            DependencyProperty.RegisterAttached("FadeAmount", typeof(float), typeof(ScrollFade), new PropertyMetadata(0.1f, new PropertyChangedCallback(FadeAmountChangedCallback)));

        private static void FadeAmountChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ScrollViewer scrollViewer = obj as ScrollViewer;
            // Non-ScrollViewers and disabled viewers are ignored, so a FadeAmount set before
            // Enable takes effect only when Enable later builds the brushes.
            if (scrollViewer == null || !GetEnable(scrollViewer))
            {
                return;
            }

            UpdateHorizontal(scrollViewer);
            UpdateVertical(scrollViewer);
        }

        private static void EnableScrollFadeCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            bool isEnabled = (bool)args.NewValue;
            ScrollViewer scrollViewer = obj as ScrollViewer;
            if (scrollViewer == null)
            {
                return;
            }

            if (isEnabled)
            {
                // The callback fires only when Enable really changes, so a false-to-true change
                // adds the handler once. The brushes are built immediately rather than waiting for
                // the first scroll.
                scrollViewer.ScrollChanged += ScrollViewerOnScrollChanged;
                UpdateHorizontal(scrollViewer);
                UpdateVertical(scrollViewer);
            }
            else
            {
                scrollViewer.ScrollChanged -= ScrollViewerOnScrollChanged;
                // Disabling stores plain black brushes, so neither edge stays faded.
                ResetVertical(scrollViewer);
                ResetHorizontal(scrollViewer);
            }
        }

        private static void ScrollViewerOnScrollChanged(object sender, ScrollChangedEventArgs args)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null)
            {
                return;
            }

            // Brushes are rebuilt only when the offset is at or just leaving either end (within
            // 0.1), or the content's extent changes, which is when an edge fade must appear or
            // vanish; scrolling in the middle leaves them untouched.
            if (args.ExtentHeightChange != 0 ||
                Math.Abs(args.VerticalOffset) < 0.1 ||
                Math.Abs(args.VerticalOffset - (args.ExtentHeight - args.ViewportHeight)) < 0.1 ||
                Math.Abs(args.VerticalOffset - args.VerticalChange) < 0.1 ||
                Math.Abs(args.VerticalOffset + Math.Abs(args.VerticalChange) - (args.ExtentHeight - args.ViewportHeight)) < 0.1)
            {
                // Example: ExtentHeight 500 and ViewportHeight 200 give a bottom end of 300, so an
                // offset of 299.95 passes the second test. An offset of 150 after a change of 20
                // passes none of the tests, and the brush is kept.
                UpdateVertical(scrollViewer);
            }
            if (args.ExtentWidthChange != 0 ||
                Math.Abs(args.HorizontalOffset) < 0.1 ||
                Math.Abs(args.HorizontalOffset - (args.ExtentWidth - args.ViewportWidth)) < 0.1 ||
                Math.Abs(args.HorizontalOffset - args.HorizontalChange) < 0.1 ||
                Math.Abs(args.HorizontalOffset + Math.Abs(args.HorizontalChange) - (args.ExtentWidth - args.ViewportWidth)) < 0.1)
            {
                // The same tests along the width: ExtentWidth 800 and ViewportWidth 300 give a
                // right end of 500.
                UpdateHorizontal(scrollViewer);
            }
        }

        private static void UpdateVertical(ScrollViewer scrollViewer)
        {
            float fadeAmount = GetFadeAmount(scrollViewer);
            // A fresh brush is built on each call. Its black stop at 0.5 keeps the brush black
            // throughout when neither fade applies.
            LinearGradientBrush brush = new LinearGradientBrush() { StartPoint = new Point(0.5, 0), EndPoint = new Point(0.5, 1) };
            brush.GradientStops.Add(new GradientStop(Colors.Black, 0.5));
            // The top fade applies only when the content can scroll and is not at the top. With
            // FadeAmount 0.1, the stops run from transparent at 0 to black at 0.1.
            if (scrollViewer.ScrollableHeight > 0 && scrollViewer.VerticalOffset > 0)
            {
                brush.GradientStops.Add(new GradientStop(Colors.Transparent, 0));
                brush.GradientStops.Add(new GradientStop(Colors.Black, fadeAmount));
            }
            // The bottom fade applies while offset plus viewport height is short of the extent. At
            // offset 300 with viewport 200 and extent 500 the sum equals 500, so there is no
            // bottom fade.
            if (scrollViewer.ScrollableHeight > 0 && scrollViewer.VerticalOffset + scrollViewer.ViewportHeight < scrollViewer.ExtentHeight)
            {
                brush.GradientStops.Add(new GradientStop(Colors.Black, 1 - fadeAmount));
                brush.GradientStops.Add(new GradientStop(Colors.Transparent, 1));
            }
            SetVerticalBrush(scrollViewer, brush);
        }

        /// <summary>
        /// Mirrors UpdateVertical along the x axis, using widths and the horizontal offset.
        /// </summary>
        private static void UpdateHorizontal(ScrollViewer scrollViewer)
        {
            float fadeAmount = GetFadeAmount(scrollViewer);
            LinearGradientBrush brush = new LinearGradientBrush() { StartPoint = new Point(0, 0.5), EndPoint = new Point(1, 0.5) };
            brush.GradientStops.Add(new GradientStop(Colors.Black, 0.5));
            if (scrollViewer.ScrollableWidth > 0 && scrollViewer.HorizontalOffset > 0)
            {
                brush.GradientStops.Add(new GradientStop(Colors.Transparent, 0));
                brush.GradientStops.Add(new GradientStop(Colors.Black, fadeAmount));
            }
            if (scrollViewer.ScrollableWidth > 0 && scrollViewer.HorizontalOffset + scrollViewer.ViewportWidth < scrollViewer.ExtentWidth)
            {
                brush.GradientStops.Add(new GradientStop(Colors.Black, 1 - fadeAmount));
                brush.GradientStops.Add(new GradientStop(Colors.Transparent, 1));
            }
            SetHorizontalBrush(scrollViewer, brush);
        }
        private static void ResetVertical(ScrollViewer scrollViewer)
        {
            // With a single black stop the gradient direction has no effect, so the brush is
            // uniformly black.
            LinearGradientBrush brush = new LinearGradientBrush() { StartPoint = new Point(0, 0.5), EndPoint = new Point(1, 0.5) };
            brush.GradientStops.Add(new GradientStop(Colors.Black, 0.5));
            SetVerticalBrush(scrollViewer, brush);
        }

        private static void ResetHorizontal(ScrollViewer scrollViewer)
        {
            LinearGradientBrush brush = new LinearGradientBrush() { StartPoint = new Point(0, 0.5), EndPoint = new Point(1, 0.5) };
            brush.GradientStops.Add(new GradientStop(Colors.Black, 0.5));
            SetHorizontalBrush(scrollViewer, brush);
        }

        #region Attached Property Getters/Setters

        public static void SetEnable(UIElement element, Boolean value)
        {
            element.SetValue(EnableProperty, value);
        }
        public static Boolean GetEnable(UIElement element)
        {
            return (Boolean)element.GetValue(EnableProperty);
        }

        public static void SetVerticalBrush(UIElement element, GradientBrush brush)
        {
            element.SetValue(VerticalBrushProperty, brush);
        }
        public static GradientBrush GetVerticalBrush(UIElement element)
        {
            return (GradientBrush)element.GetValue(VerticalBrushProperty);
        }

        public static void SetHorizontalBrush(UIElement element, GradientBrush brush)
        {
            element.SetValue(HorizontalBrushProperty, brush);
        }

        public static GradientBrush GetHorizontalBrush(UIElement element)
        {
            return (GradientBrush)element.GetValue(HorizontalBrushProperty);
        }

        public static void SetFadeAmount(UIElement element, float amount)
        {
            element.SetValue(FadeAmountProperty, amount);
        }
        public static float GetFadeAmount(UIElement element)
        {
            return (float)element.GetValue(FadeAmountProperty);
        }

        #endregion
    }
}
