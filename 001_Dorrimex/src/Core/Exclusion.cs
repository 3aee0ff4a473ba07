/*
 * Immutable record that pairs a full path with the SkipCode stored for it; both are fixed at
 * construction.
 */
using Dorrimex.Core.FileSystem;
using Caliburn.Micro;

namespace Dorrimex.Core
{
    internal class Exclusion
    {
        public Exclusion(string fullName, SkipCode skipCode)
        {
            this.FullName = fullName;
            this.SkipCode = skipCode;
        }

        public string FullName { get; }
        public SkipCode SkipCode { get; }
    }
}
