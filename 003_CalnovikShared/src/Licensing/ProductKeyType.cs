using Newtonsoft.Json;

namespace Calnovik.Shared.Licensing
{
    /// <summary> Specifies all known product key types. </summary>
    public enum ProductKeyType : byte
    {
        /// <summary> Key type for donations. </summary>
        Donation = 0,

        /// <summary> Key type for trial. </summary>
        Trial = 1,

        /// <summary> Key type for annual licenses. </summary>
        Annual = 2,

        /// <summary> Key type for lifetime licenses. </summary>
        Lifetime = 3
    }
}
