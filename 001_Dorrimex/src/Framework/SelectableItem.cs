/*
 * Wraps a fixed value with a bindable IsSelected flag. The flag raises a property change only when
 * it actually changes, and the wrapped value can't be replaced after construction.
 */
using Caliburn.Micro;

namespace Dorrimex.Framework
{
    public class SelectableItem<T> : PropertyChangedBase
    {
        private bool _isSelected;

        public SelectableItem(T value)
        {
            Value = value;
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value == _isSelected)
                    return;

                _isSelected = value;
                NotifyOfPropertyChange(nameof(IsSelected));
            }
        }

        public T Value { get; }
    }
}
