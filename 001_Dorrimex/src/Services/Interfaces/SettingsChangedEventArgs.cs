using System;
using System.Collections.Generic;

namespace Dorrimex.Services.Interfaces
{
    /// <summary>
    /// Names the settings service properties that changed, one for a single change or every
    /// property of a deferred batch.
    /// </summary>
    internal sealed class SettingsChangedEventArgs : EventArgs
    {
        public SettingsChangedEventArgs(IEnumerable<string> propertyNames)
        {
            PropertyNames = new List<string>(propertyNames);
        }

        public IReadOnlyList<string> PropertyNames { get; }
    }
}
