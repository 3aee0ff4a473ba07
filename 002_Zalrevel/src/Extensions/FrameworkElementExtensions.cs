/*
 * Helpers for FrameworkElement: a check for whether an element lies within a container's area, and
 * a way to run code once the element is loaded.
 */
using System;
using System.Windows;

namespace Zalrevel.Extensions
{
  public static class FrameworkElementExtensions
  {
    public static bool IsVisibleIn(this FrameworkElement element, FrameworkElement container, bool isFullyVisible)
    {
      if (!element.IsVisible)
        return false;
      
      // TransformToAncestor requires container to be a visual ancestor of element. The element's
      // own rectangle is mapped into the container's coordinates.
      var bounds = element.TransformToAncestor(container).TransformBounds(new Rect(0d, 0d, element.ActualWidth, element.ActualHeight));
      var rect = new Rect(0d, 0d, container.ActualWidth, container.ActualHeight);

      // Example: for a 100x100 container, bounds from 90,90 to 120,120 fail the full check but
      // pass the partial one, because the top-left corner is inside. Only those two corners are
      // tested.
      return isFullyVisible ? rect.Contains(bounds) : rect.Contains(bounds.TopLeft) || rect.Contains(bounds.BottomRight);
    }

    public static void DoWhenLoaded(this FrameworkElement element, Action action)
    {
      // An element that is already loaded runs the action at once. Otherwise the action waits for
      // the next Loaded event.
      if (element.IsLoaded)
      {
        action();
        return;
      }

      void OnElementLoaded(object sender, RoutedEventArgs e)
      {
        // The handler unsubscribes itself before running, so the action runs only once even if the
        // element is loaded again.
        element.Loaded -= OnElementLoaded;
        action();
      }

      element.Loaded += OnElementLoaded;
    }

    /// <summary>
    /// Same as the version above, but the element is passed to the action.
    /// </summary>
    public static void DoWhenLoaded<T>(this T element, Action<T> action) where T : FrameworkElement
    {
      if (element.IsLoaded)
      {
        action(element);
        return;
      }

      void OnElementLoaded(object sender, RoutedEventArgs e)
      {
        element.Loaded -= OnElementLoaded;
        action(element);
      }

      element.Loaded += OnElementLoaded;
    }
  }
}
