// Stand-in for the WPF half of Caliburn.Micro, written from the calls this program makes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    /// <summary>
    /// Joins the application's events and the container to the framework, then lets the subclass
    /// configure itself and show the first view.
    /// </summary>
    public abstract class BootstrapperBase
    {
        protected Application Application { get; private set; }

        protected void Initialize()
        {
            PlatformProvider.Current = new WpfPlatformProvider();
            AssemblySource.Instance.AddRange(SelectAssemblies());

            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;

            Application = Application.Current;
            Application.Startup += OnStartup;
            Application.Exit += OnExit;
            Application.DispatcherUnhandledException += OnUnhandledException;

            Configure();
        }

        protected virtual void Configure()
        {
        }

        /// <summary>
        /// The assemblies where views are looked for.
        /// </summary>
        protected virtual IEnumerable<Assembly> SelectAssemblies()
        {
            return new[] { Assembly.GetEntryAssembly() ?? GetType().Assembly };
        }

        protected virtual object GetInstance(Type service, string key)
        {
            return Activator.CreateInstance(service);
        }

        protected virtual IEnumerable<object> GetAllInstances(Type service)
        {
            return Enumerable.Empty<object>();
        }

        protected virtual void BuildUp(object instance)
        {
        }

        protected virtual void OnStartup(object sender, StartupEventArgs e)
        {
        }

        protected virtual void OnExit(object sender, EventArgs e)
        {
        }

        protected virtual void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
        }

        /// <summary>
        /// Shows the view of the model registered for <typeparamref name="T"/> as the main window.
        /// </summary>
        protected Task DisplayRootViewFor<T>()
        {
            var rootModel = IoC.GetInstance(typeof(T), null);
            IoC.Get<IWindowManager>().ShowWindow(rootModel);

            // Set here, since a dialog shown before it may have become the main window.
            Application.MainWindow = (Window)((IViewAware)rootModel).GetView();

            return Task.CompletedTask;
        }
    }
}
