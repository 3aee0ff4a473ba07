/*
 * Represents an item that can belong to a duplicates group and takes its accuracy from that group,
 * reporting None when it has no group. Setting Accuracy does nothing. Assigning a different group
 * raises change notifications for both DuplicateGroup and Accuracy.
 */
using Dorrimex.Enums;
using Caliburn.Micro;

namespace Dorrimex.Core
{
  internal abstract class DuplicableItem : OperationalItem
  {
    private DuplicatesGroupBase _duplicateGroup;

    public virtual DuplicateAccuracy Accuracy
    {
      get
      {
        return this.DuplicateGroup?.Accuracy ?? DuplicateAccuracy.None;
      }
      set
      {
      }
    }

    public DuplicatesGroupBase DuplicateGroup
    {
      get
      {
        return this._duplicateGroup;
      }
      set
      {
        if (value == this._duplicateGroup)
          return;
        this._duplicateGroup = value;
        this.NotifyOfPropertyChange(nameof (DuplicateGroup));
        this.NotifyOfPropertyChange("Accuracy");
      }
    }
  }
}
