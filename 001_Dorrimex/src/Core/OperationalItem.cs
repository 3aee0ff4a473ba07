/*
 * Base for items shown and acted on in lists, such as duplicate groups. Each settable property
 * except FormattedSize ignores a value equal to the current one and otherwise raises a change
 * notification. Size keeps a formatted text in step with itself, and Status drives the derived
 * IsFailed flag, so both dependent values are announced when their source changes.
 */
using System.Windows.Media;
using Dorrimex.Framework;
using Caliburn.Micro;

namespace Dorrimex.Core
{
    internal abstract class OperationalItem : PropertyChangedBase
    {
        private string          _name;
        private long            _size;
        private string          _type;
        // Held as object: reading a field typed ImageSource loads the image library, which
        // HasIcon must not need.
        private object          _ico;
        private decimal         _percent;
        private SizePercent     _sizePercent;
        private OperationStatus _status;
        private string          _statusMessage;

        public string Name
        {
            get { return this._name; }
            protected set
            {
                if (value == this._name)
                    return;
                this._name = value;
                this.NotifyOfPropertyChange();
            }
        }

        public long Size
        {
            get { return this._size; }
            set
            {
                if (value == this._size) return;

                this._size          = value;
                // The formatted text is updated before the notifications, so listeners that read
                // FormattedSize on the Size event already see the new text.
                this.FormattedSize = value.ToFileSize();
                this.NotifyOfPropertyChange();
                this.NotifyOfPropertyChange(() => this.FormattedSize);
            }
        }

        /// <summary>
        /// Starts as the formatted zero, so a fresh item shows a size before Size is ever set.
        /// </summary>
        public string FormattedSize { get; private set; } = 0L.ToFileSize();

        public string Type
        {
            get { return this._type; }
            set
            {
                if (value == this._type)
                    return;
                this._type = value;
                this.NotifyOfPropertyChange();
            }
        }

        public ImageSource Icon
        {
            get { return (ImageSource)this._ico; }
            set
            {
                // Compares references, so a different but equal image still counts as a change.
                if (ReferenceEquals(value, this._ico))
                    return;
                this._ico = value;
                this.NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Tells whether Icon is set without reading Icon, so it can be asked where the image
        /// library cannot be loaded.
        /// </summary>
        internal bool HasIcon
        {
            get { return this._ico != null; }
        }

        public OperationStatus Status
        {
            get { return this._status; }
            set
            {
                if (value == this._status)
                    return;
                this._status = value;
                this.NotifyOfPropertyChange();
                // IsFailed has no setter and depends on Status only, so its notification is raised
                // here.
                this.NotifyOfPropertyChange(() => this.IsFailed);
            }
        }

        public bool IsFailed
        {
            get
            {
                return this.Status == OperationStatus.Fail;
            }
        }

        public string StatusMessage
        {
            get { return this._statusMessage; }
            set
            {
                if (value == this._statusMessage)
                    return;
                this._statusMessage = value;
                this.NotifyOfPropertyChange();
            }
        }

        public decimal Percent
        {
            get { return this._percent; }
            set
            {
                if (value.Equals(this._percent))
                    return;
                this._percent = value;
                this.NotifyOfPropertyChange();
            }
        }

        public SizePercent SizePercent
        {
            get { return this._sizePercent; }
            set
            {
                if (value.Equals(this._sizePercent))
                    return;
                this._sizePercent = value;
                this.NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Lists show the item by its name, which is null until a derived class sets Name.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
