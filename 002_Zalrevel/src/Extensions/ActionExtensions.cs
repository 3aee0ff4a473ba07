/*
 * Runs an Action on the dispatcher of Application.Current. Both methods throw
 * InvalidOperationException when no Application exists.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Zalrevel.Extensions
{
  public static class ActionExtensions
  {
    public static void ExecuteInUiThread(this Action action, DispatcherPriority priority = DispatcherPriority.Normal)
    {
      var application = GetApplication();

      // A caller already on the UI thread runs the action directly. Any other caller blocks in
      // Dispatcher.Invoke until the action has run at the given priority.
      if (application.CheckAccess())
        action();
      else
        application.Dispatcher.Invoke(priority, action);
    }

    public static void ExecuteInUiThreadAsync(this Action action, DispatcherPriority priority = DispatcherPriority.Normal)
    {
      // This always queues the action and returns at once, even when called from the UI thread.
      GetApplication().Dispatcher.BeginInvoke(priority, action);
    }

    private static Application GetApplication()
    {
      if (Application.Current != null)
        return Application.Current;

      throw new InvalidOperationException("Application.Current is null.");
    }
  }
}
