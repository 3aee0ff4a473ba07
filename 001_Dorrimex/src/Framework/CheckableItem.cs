/*
 * A bindable base for checkable items. Setting IsChecked to a different value raises the property
 * change, then calls the OnCheckChanged callback, then the NotifyOfCheckChanged hook for
 * subclasses; setting the same value does nothing.
 */
using System;
using Caliburn.Micro;

namespace Dorrimex.Framework
{
    internal abstract class CheckableItem : PropertyChangedBase
    {
        private bool _isChecked;

        protected CheckableItem(bool initialCheck)
        {
            _isChecked = initialCheck;
        }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (value == _isChecked)
                    return;

                _isChecked = value;
                NotifyOfPropertyChange(nameof(IsChecked));

                OnCheckChanged?.Invoke();
                NotifyOfCheckChanged();
            }
        }

        public Action OnCheckChanged { get; set; }

        protected virtual void NotifyOfCheckChanged()
        {
        }
    }
}
