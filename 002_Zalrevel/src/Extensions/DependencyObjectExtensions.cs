/*
 * Walks the WPF logical and visual trees to find ancestors or descendants of a given type. The
 * parent searches climb through LogicalTreeHelper or VisualTreeHelper until they reach null. The
 * child searches use a lazy depth-first walk in pre-order.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Zalrevel.Extensions
{
  public static class DependencyObjectExtensions
  {
    /// <summary>
    /// The starting object is checked first, so it is returned itself when it already matches T.
    /// The result is null once the logical root is passed.
    /// </summary>
    public static T FindLogicalParent<T>(this DependencyObject dependencyObject) where T : class
    {
      while (dependencyObject != null)
      {
        var parent = dependencyObject as T;
        if (parent != null)
          return parent;

        dependencyObject = LogicalTreeHelper.GetParent(dependencyObject);
      }

      return null;
    }

    /// <summary>
    /// Works like FindLogicalParent but climbs VisualTreeHelper parents, again including the
    /// starting object.
    /// </summary>
    public static T FindVisualParent<T>(this DependencyObject dependencyObject) where T : class
    {
      while (dependencyObject != null)
      {
        var parent = dependencyObject as T;
        if (parent != null)
          return parent;

        dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
      }

      return null;
    }

    /// <summary>
    /// Unlike the two methods above, the starting object is skipped. Every matching visual ancestor
    /// is yielded from the nearest outward, lazily, as the caller enumerates.
    /// </summary>
    public static IEnumerable<T> FindVisualParents<T>(this DependencyObject dependencyObject) where T : DependencyObject
    {
      while (dependencyObject != null)
      {
        dependencyObject = VisualTreeHelper.GetParent(dependencyObject);

        var parent = dependencyObject as T;
        if (parent != null)
          yield return parent;
      }
    }

    /// <summary>
    /// Returns the first match in the pre-order walk, meaning the first matching child, then that
    /// child's own matches, before any later sibling. The result is null when nothing matches.
    /// </summary>
    public static T FindVisualChild<T>(this DependencyObject dependencyObject) where T : DependencyObject
    {
      foreach (var visualChild in dependencyObject.FindVisualChildren<T>())
        return visualChild;

      return null;
    }

    public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject dependencyObject) where T : DependencyObject
    {
      var childCount = VisualTreeHelper.GetChildrenCount(dependencyObject);

      for (var i = 0; i < childCount; i++)
      {
        var child = VisualTreeHelper.GetChild(dependencyObject, i);
        // A matching child is yielded before its own descendants are searched, which gives the
        // pre-order sequence.
        if (child is T)
          yield return (T)child;

        var childrenOfChild = child.FindVisualChildren<T>();
        foreach (var childOfChild in childrenOfChild)
          yield return childOfChild;
      }
    }
  }
}
