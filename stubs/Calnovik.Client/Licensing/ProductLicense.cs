// Stand-in for the licence data of the maker's client library, written from the calls this program makes.
using System;
using Calnovik.Shared.Licensing;
using Newtonsoft.Json;

namespace Calnovik.Client.Licensing
{
    /// <summary>
    /// A licence as signed by the licence server; read from the ActivationInfo JSON of a stored licence.
    /// </summary>
    public sealed class ProductLicense
    {
        [JsonProperty]
        public string ProductKey { get; private set; }

        [JsonProperty]
        public ProductKeyType Type { get; private set; }

        [JsonProperty]
        public DateTime ProductKeyCreationDate { get; private set; }

        [JsonProperty]
        public DateTime ActivationDate { get; private set; }

        /// <summary>
        /// Null for a licence that never expires.
        /// </summary>
        [JsonProperty]
        public DateTime? ExpirationDate { get; private set; }

        /// <summary>
        /// How many computers the key may be activated on.
        /// </summary>
        [JsonProperty]
        public int Activations { get; private set; }

        [JsonProperty]
        internal Guid MachineId { get; private set; }

        [JsonProperty]
        internal CustomerInfo Customer { get; private set; }

        /// <summary>
        /// Whole days until expiry, negative once expired; null for a licence that never expires.
        /// </summary>
        public int? DaysLeft => ExpirationDate == null ? (int?)null : (ExpirationDate.Value.Date - DateTime.Today).Days;

        public bool IsExpired => ExpirationDate != null && ExpirationDate.Value < DateTime.Now;

        public string CustomerName => Customer?.FullName;

        public string CustomerCompany => Customer?.Company;

        public string CustomerEmail => Customer?.Email;
    }
}
