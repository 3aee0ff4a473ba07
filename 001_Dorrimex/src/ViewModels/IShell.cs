namespace Dorrimex.ViewModels
{
    /// <summary>
    /// The root view model shown as the main window; AppBootstrapper registers MainViewModel for it.
    /// </summary>
    internal interface IShell
    {
    }
}
