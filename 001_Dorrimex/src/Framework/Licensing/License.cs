using System;
using System.Threading.Tasks;
using Dorrimex.Core.Messages;
using Dorrimex.Properties;
using Caliburn.Micro;
using Calnovik.Client.Licensing;
using Calnovik.Shared.Licensing;

namespace Dorrimex.Framework.Licensing
{
    /// <summary>
    /// The licence of this machine as the licence manager reports it. The edition is Advanced only
    /// while the manager returns a verified licence that has not expired.
    /// </summary>
    internal sealed class License : ILicense
    {
        #region Members

        private readonly IProductLicenseManager _licenseManager;
        private readonly IEventAggregator _eventAggregator;

        private bool _isActivating;

        #endregion

        #region Constructor

        /// <summary>
        /// Loads the stored licence at once, so ProductEdition can be read right after construction.
        /// </summary>
        public License(IProductLicenseManager licenseManager, IEventAggregator eventAggregator)
        {
            _licenseManager = licenseManager;
            _eventAggregator = eventAggregator;

            LoadFromDisk();
        }

        #endregion

        #region Events

        public event EventHandler LicenseReloaded;

        public event EventHandler ActivatingChanged;

        #endregion

        #region Properties

        public bool IsActivating
        {
            get => _isActivating;
            private set
            {
                if (value == _isActivating) return;
                _isActivating = value;
                ActivatingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Empty until an activation ends; never null.
        /// </summary>
        public string LastActivationMessage { get; private set; } = string.Empty;

        public LicenseStatus Status { get; private set; }

        public ProductEdition ProductEdition { get; private set; }

        public ProductLicense ProductLicense { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Activates a product key or "TRIAL". Never throws: a refusal ends with its message in
        /// LastActivationMessage, a success reloads the licence the manager stored.
        /// </summary>
        public async Task ActivateProductKeyAsync(string productKey)
        {
            LastActivationMessage = string.Empty;
            IsActivating = true;

            try
            {
                await _licenseManager.ActivateProductKeyAsync(productKey);
                LastActivationMessage = Resources.Licensing_ActivationCompleted;
                LoadFromDisk();
            }
            catch (ProductKeyException ex)
            {
                LastActivationMessage = GetFaultMessage(ex.Fault, productKey);
            }
            catch (Exception)
            {
                LastActivationMessage = Resources.Licensing_Error_Activating;
            }
            finally
            {
                IsActivating = false;
            }
        }

        /// <summary>
        /// A licence that does not verify is Invalid; a failure to read it at all is Error. Either
        /// leaves the Free edition.
        /// </summary>
        public void LoadFromDisk()
        {
            ProductLicense license = null;

            try
            {
                license = _licenseManager.LoadLicense();
                Status = license == null ? LicenseStatus.NotFound : LicenseStatus.IsPresent;
            }
            catch (ProductKeyException)
            {
                Status = LicenseStatus.Invalid;
            }
            catch (Exception)
            {
                Status = LicenseStatus.Error;
            }

            ProductLicense = license;
            ProductEdition = license != null && !license.IsExpired ? ProductEdition.Advanced : ProductEdition.Free;

            LicenseReloaded?.Invoke(this, EventArgs.Empty);
            _eventAggregator.PublishOnUIThreadAsync(new LicenseReloadedMessage());
        }

        /// <summary>
        /// Deletes the stored licence and reloads, which leaves NotFound and the Free edition.
        /// </summary>
        public void DeleteFromDisk()
        {
            try
            {
                _licenseManager.DeleteLicense();
            }
            catch (Exception)
            {
                LastActivationMessage = Resources.Licensing_Error_DeleteLicense;
            }

            LoadFromDisk();
        }

        #endregion

        #region Helpers

        private static string GetFaultMessage(ProductKeyFault fault, string productKey)
        {
            switch (fault)
            {
                case ProductKeyFault.InvalidProductKey:
                    return Resources.Licensing_KeyDoesntWork;
                case ProductKeyFault.InvalidProductKeyLength:
                    return Resources.Licensing_InvalidKeyLength;
                case ProductKeyFault.DatesMismatch:
                    return productKey == "TRIAL" ? Resources.Licensing_TrialExpired : Resources.Licensing_KeyExpired;
                case ProductKeyFault.ProductKeyMismatch:
                    return Resources.Licensing_WrongProduct;
                case ProductKeyFault.InactiveProductKey:
                    return Resources.Licensing_InactiveKey;
                case ProductKeyFault.UnregisteredProductKey:
                    return Resources.Licensing_UnregisteredKey;
                case ProductKeyFault.KeyActivationsExceeded:
                case ProductKeyFault.KeyActivationsOnSameMachineExceeded:
                    return Resources.Licensing_KeyDoesntWork;
                default:
                    // KeyNotGenerated: the server gave no licence.
                    return Resources.Licensing_Error_Activating;
            }
        }

        #endregion
    }
}
