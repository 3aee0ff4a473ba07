/*
 * Holds the taskbar progress state and value for binding, raising a property-change notification
 * through Caliburn.Micro's PropertyChangedBase only when a value actually changes.
 */
using System.Windows.Shell;
using Dorrimex.Services.Interfaces;
using Caliburn.Micro;

namespace Dorrimex.Services.Implementations
{
    internal sealed class TaskbarService : PropertyChangedBase, ITaskbarService
    {
        private TaskbarItemProgressState _progressState;
        private double _progressValue;

        public TaskbarItemProgressState ProgressState
        {
            get => _progressState;
            set
            {
                if (value == _progressState)
                {
                    return;
                }
                _progressState = value;
                NotifyOfPropertyChange();
            }
        }

        public double ProgressValue
        {
            get => _progressValue;
            set
            {
                // Equals, unlike ==, treats NaN as equal to NaN, so setting NaN twice in a row
                // notifies only once.
                if (value.Equals(_progressValue))
                {
                    return;
                }
                _progressValue = value;
                NotifyOfPropertyChange();
            }
        }
    }
}
