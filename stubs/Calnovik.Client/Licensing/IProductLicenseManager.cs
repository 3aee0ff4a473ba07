// Stand-in for the licence manager interface of the maker's client library, written from the calls this program makes.
using System.Threading.Tasks;
using Calnovik.Shared.Licensing;

namespace Calnovik.Client.Licensing
{
    /// <summary>
    /// Loads, activates and deletes the licence of this machine.
    /// </summary>
    public interface IProductLicenseManager
    {
        /// <summary>
        /// Returns the stored licence, or null when none is stored. Throws <see cref="ProductKeyException"/>
        /// (<see cref="ProductKeyFault.InvalidProductKey"/>) when the stored licence cannot be read or verified.
        /// </summary>
        ProductLicense LoadLicense();

        /// <summary>
        /// Activates a product key, or "TRIAL", and returns the licence. Fails with <see cref="ProductKeyException"/>.
        /// </summary>
        Task<ProductLicense> ActivateProductKeyAsync(string productKey);

        void DeleteLicense();
    }
}
