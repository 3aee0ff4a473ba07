/*
 * Base for a set of files judged duplicates of each other at a given accuracy. The constructor
 * copies the files into a bindable collection, points each file's DuplicateGroup back at this
 * group and sets Size to their total, so three copies of 4 MB give 12 MB. Size is set only there,
 * so changing Duplicates later updates neither Size nor the back references. The counter and flags
 * below only store values and raise change notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrimex.Enums;
using Caliburn.Micro;

namespace Dorrimex.Core
{
    internal abstract class DuplicatesGroupBase : OperationalItem
    {
        private int                _duplicatesCheckedCount;
        private bool               _isObsolete;
        private DuplicateAccuracy _accuracy;

        protected DuplicatesGroupBase(IEnumerable<FileElement> duplicateElements, DuplicateAccuracy accuracy)
        {
            this.Accuracy   = accuracy;
            this.Duplicates = new BindableCollection<FileElement>(duplicateElements);
            foreach (var duplicate in this.Duplicates)
            {
                // A file points to one group only, so building another group with the same file
                // moves its back reference to the newest group.
                duplicate.DuplicateGroup = this;
            }
            this.Size = this.Duplicates.Sum(d => d.Size);
        }

        public BindableCollection<FileElement> Duplicates
        {
            get; set;
        }

        /// <summary> Количество проверенных дубликатов. </summary>
        public int DuplicatesCheckedCount
        {
            get { return this._duplicatesCheckedCount; }
            set
            {
                if (value == this._duplicatesCheckedCount) return;
                this._duplicatesCheckedCount = value;
                this.NotifyOfPropertyChange();
            }
        }

        /// <summary> Группа неактуальна, найдены более короткие пути. </summary>
        public bool IsObsolete
        {
            get { return this._isObsolete; }
            set
            {
                if (value == this._isObsolete) return;
                this._isObsolete = value;
                this.NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// Made once with the group, so every read gives the same value.
        /// </summary>
        public Guid Id
        {
            get;
        } = Guid.NewGuid();

        public DuplicateAccuracy Accuracy
        {
            get { return this._accuracy; }
            set
            {
                if (value == this._accuracy) return;
                this._accuracy = value;
                this.NotifyOfPropertyChange();
            }
        }
    }
}
