// Stand-in for the WPF half of Caliburn.Micro, written from the calls this program makes.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// This stub has only the dialog and window calls; the interface has no popup method, unlike
    /// Caliburn.Micro's.
    /// </summary>
    public interface IWindowManager
    {
        bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);

        void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    /// <summary>
    /// Shows view models in windows: locates and binds the view, activates the model, and
    /// deactivates it when the window closes.
    /// </summary>
    public class WindowManager : IWindowManager
    {
        private static readonly ConditionalWeakTable<Window, object> Dialogs = new ConditionalWeakTable<Window, object>();

        internal static bool IsDialog(Window window) => Dialogs.TryGetValue(window, out _);

        public virtual bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            return CreateWindow(rootModel, true, context, settings).ShowDialog();
        }

        public virtual void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            CreateWindow(rootModel, false, context, settings).Show();
        }

        protected virtual Window CreateWindow(object rootModel, bool isDialog, object context, IDictionary<string, object> settings)
        {
            // Every view shown in a window is a window itself.
            var window = (Window)ViewLocator.LocateForModel(rootModel, null, context);
            ViewModelBinder.Bind(rootModel, window, context);

            if (isDialog)
            {
                Dialogs.Add(window, null);
                var owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w != window)
                            ?? Application.Current.MainWindow;
                if (owner != null && owner != window && owner.IsVisible)
                {
                    window.Owner = owner;
                }
            }

            if (window.WindowStartupLocation == WindowStartupLocation.Manual)
            {
                window.WindowStartupLocation = window.Owner != null
                    ? WindowStartupLocation.CenterOwner
                    : WindowStartupLocation.CenterScreen;
            }

            foreach (var setting in settings ?? new Dictionary<string, object>())
            {
                window.GetType().GetProperty(setting.Key)?.SetValue(window, setting.Value);
            }

            HookClosing(window, rootModel);

            if (rootModel is IActivate activate)
            {
                // Activation is started without being awaited, so the window can appear before
                // ActivateAsync finishes. Caliburn.Micro awaits activation before showing the
                // window.
                Run(() => activate.ActivateAsync(CancellationToken.None));
            }

            return window;
        }

        private static void HookClosing(Window window, object rootModel)
        {
            var canCloseConfirmed = false;
            window.Closing += async (s, e) =>
            {
                if (canCloseConfirmed || !(rootModel is IGuardClose guard))
                {
                    return;
                }

                var canClose = guard.CanCloseAsync(CancellationToken.None);
                if (canClose.IsCompleted)
                {
                    e.Cancel = !canClose.Result;
                    return;
                }

                e.Cancel = true;
                if (await canClose)
                {
                    canCloseConfirmed = true;
                    window.Close();
                }
            };

            if (rootModel is IDeactivate deactivate)
            {
                window.Closed += (s, e) => Run(() => deactivate.DeactivateAsync(true, CancellationToken.None));
            }
        }

        private static async void Run(System.Func<Task> action)
        {
            await action();
        }
    }
}
