// Stand-in for the WPF half of Caliburn.Micro, written from the calls this program makes.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// Runs work on the WPF dispatcher and closes the windows of view models.
    /// </summary>
    public class WpfPlatformProvider : IPlatformProvider
    {
        public bool InDesignMode => View.InDesignMode;

        public bool PropertyChangeNotificationsOnUIThread => true;

        private static Dispatcher Dispatcher => Application.Current.Dispatcher;

        public void BeginOnUIThread(Action action)
        {
            Dispatcher.BeginInvoke(action);
        }

        public Task OnUIThreadAsync(Func<Task> action)
        {
            return Dispatcher.CheckAccess() ? action() : Dispatcher.InvokeAsync(action).Task.Unwrap();
        }

        public void OnUIThread(Action action)
        {
            if (Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// Returns the view unchanged. Caliburn.Micro instead walks past generated views to the
        /// first view that is not generated.
        /// </summary>
        public object GetFirstNonGeneratedView(object view) => view;

        public void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            if (!(view is FrameworkElement element))
            {
                return;
            }

            if (element.IsLoaded)
            {
                handler(element);
                return;
            }

            RoutedEventHandler loaded = null;
            loaded = (s, e) =>
            {
                element.Loaded -= loaded;
                handler(element);
            };
            element.Loaded += loaded;
        }

        public void ExecuteOnLayoutUpdated(object view, Action<object> handler)
        {
            if (!(view is FrameworkElement element))
            {
                return;
            }

            EventHandler updated = null;
            updated = (s, e) =>
            {
                element.LayoutUpdated -= updated;
                handler(element);
            };
            element.LayoutUpdated += updated;
        }

        /// <summary>
        /// Closes the window that shows the model: sets DialogResult when it was shown as a dialog
        /// and a result is given, otherwise calls Close.
        /// </summary>
        public Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult)
        {
            return cancellationToken =>
            {
                foreach (var view in views)
                {
                    // Only Window views are closed in this stub. A Popup, which Caliburn.Micro
                    // closes by clearing IsOpen, is skipped here.
                    if (!(view is Window window))
                    {
                        continue;
                    }

                    if (dialogResult != null && WindowManager.IsDialog(window))
                    {
                        window.DialogResult = dialogResult;
                    }
                    else
                    {
                        window.Close();
                    }

                    break;
                }

                return Task.CompletedTask;
            };
        }
    }
}
