// Stand-in for the licence manager of the maker's client library, written from the calls this program makes.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Calnovik.Client.Licensing.LicenseStores;
using Calnovik.Shared.Licensing;
using Newtonsoft.Json;

namespace Calnovik.Client.Licensing
{
    /// <summary>
    /// A stored licence is a <see cref="ProductLicenseInfo"/>: the licence as JSON in ActivationInfo and its
    /// RSA SHA-256 signature (Base64) in Signature. It counts only when the signature verifies against the
    /// public key and it names this machine. No licence server answers this build, so activation always refuses.
    /// </summary>
    public sealed class ProductLicenseManager : IProductLicenseManager
    {
        private readonly string _publicKeyXml;
        private readonly Guid _machineId;
        private readonly ILicenseStore _store;

        public ProductLicenseManager(string publicKeyXml, Guid machineId, ILicenseStore store)
        {
            _publicKeyXml = publicKeyXml;
            _machineId = machineId;
            _store = store;
        }

        public ProductLicense LoadLicense()
        {
            string content = _store.Load();
            if (content == null)
            {
                return null;
            }

            ProductLicense license;
            try
            {
                var info = JsonConvert.DeserializeObject<ProductLicenseInfo>(content);
                if (info?.ActivationInfo == null || info.Signature == null || !IsSigned(info))
                {
                    throw new ProductKeyException(ProductKeyFault.InvalidProductKey, "The stored licence is not signed with the product's key.");
                }

                license = JsonConvert.DeserializeObject<ProductLicense>(info.ActivationInfo);
            }
            catch (Exception ex) when (ex is JsonException || ex is FormatException || ex is CryptographicException)
            {
                throw new ProductKeyException(ProductKeyFault.InvalidProductKey, "The stored licence cannot be read.", ex);
            }

            if (license == null || license.MachineId != _machineId)
            {
                throw new ProductKeyException(ProductKeyFault.InvalidProductKey, "The stored licence is not for this machine.");
            }

            return license;
        }

        public Task<ProductLicense> ActivateProductKeyAsync(string productKey)
        {
            // Only a licence server can answer an activation, and none answers this build: the key and
            // the trial alike get no licence (KeyNotGenerated).
            return Task.FromException<ProductLicense>(
                new ProductKeyException(ProductKeyFault.KeyNotGenerated, "No licence server is available; no licence was generated."));
        }

        public void DeleteLicense()
        {
            _store.Delete();
        }

        private bool IsSigned(ProductLicenseInfo info)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(_publicKeyXml);
                return rsa.VerifyData(Encoding.UTF8.GetBytes(info.ActivationInfo), Convert.FromBase64String(info.Signature),
                    HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
        }
    }
}
