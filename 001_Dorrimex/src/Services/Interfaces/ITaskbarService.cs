/*
 * Declares read-write access to the WPF taskbar progress state and value.
 */
using System.Windows.Shell;

namespace Dorrimex.Services.Interfaces
{
    interface ITaskbarService
    {
        TaskbarItemProgressState ProgressState { get; set; }
        double ProgressValue { get; set; }
    }
}
