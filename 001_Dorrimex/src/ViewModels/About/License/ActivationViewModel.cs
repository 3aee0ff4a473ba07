/*
 * Screen where the user enters a product key or starts a trial. The license object does the
 * activation itself. This screen mirrors its IsActivating flag and last message, reading them on
 * activation and on every ActivatingChanged event while active. Those values decide whether the
 * two buttons are enabled.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;
using Dorrimex.Enums;
using Dorrimex.Framework;
using Dorrimex.Framework.Licensing;

using Caliburn.Micro;


namespace Dorrimex.ViewModels.About.License
{
    internal sealed class ActivationViewModel : Screen
    {
        #region Members

        private readonly ILicense _license;

        private string _productKey;
        private bool _isActivating;
        private string _activationMessage;

        #endregion

        #region Constructor

        public ActivationViewModel() { }

        public ActivationViewModel(ILicense license)
        {
            _license = license;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Changing this also raises the two Can guards, so bound buttons re-check whether they are
        /// enabled.
        /// </summary>
        public bool IsActivating
        {
            get => _isActivating;
            set
            {
                if (value.Equals(_isActivating)) return;
                _isActivating = value;
                NotifyOfPropertyChange(nameof(IsActivating));
                NotifyOfPropertyChange(nameof(CanActivateProduct));
                NotifyOfPropertyChange(nameof(CanActivateTrial));
            }
        }

        public string ProductKey
        {
            get => _productKey;
            set
            {
                // Each edit re-raises CanActivateProduct, so the button enables as soon as the key
                // reaches full length.
                if (value == _productKey) return;
                _productKey = value;
                NotifyOfPropertyChange(nameof(ProductKey));
                NotifyOfPropertyChange(nameof(CanActivateProduct));
            }
        }

        public string ActivationMessage
        {
            get => _activationMessage;
            private set
            {
                if (value == _activationMessage) return;
                _activationMessage = value;
                NotifyOfPropertyChange(nameof(ActivationMessage));
            }
        }

        /// <summary>
        /// A key must be exactly 35 characters. That is six groups of five joined by five dashes
        /// (6×5+5=35), so a 34- or 36-character entry keeps the button disabled.
        /// </summary>
        public bool CanActivateProduct => !string.IsNullOrEmpty(ProductKey) && ProductKey.Length == 35 &&
                                          !IsActivating;

        public bool CanActivateTrial => !IsActivating;

        public bool IsTrialBannerVisible => true;

        #endregion

        #region ActionMethods

        /// <summary>
        /// For a trial the key box is cleared first, which also disables the product button, and
        /// the word TRIAL is sent instead of a key. The returned task is not awaited; progress
        /// arrives through ActivatingChanged.
        /// </summary>
        public void ActivateProduct(bool anonymousTrial)
        {
            if (anonymousTrial) ProductKey = string.Empty;

            _license.ActivateProductKeyAsync(anonymousTrial ? "TRIAL" : ProductKey);
        }

        #endregion

        #region Methods

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
            // Resets the key on each activation, then copies the license state before subscribing,
            // so the screen is current even if no event follows.
            ProductKey = string.Empty;
            IsActivating = _license.IsActivating;
            ActivationMessage = _license.LastActivationMessage.ToUpper();
            _license.ActivatingChanged += OnLicenseActivatingChanged;
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            await base.OnDeactivateAsync(close, cancellationToken);
            // Pairs with the subscription in OnActivateAsync, so a screen no longer shown stops
            // reacting to license events.
            _license.ActivatingChanged -= OnLicenseActivatingChanged;
        }

        private void OnLicenseActivatingChanged(object sender, EventArgs e)
        {
            IsActivating = _license.IsActivating;
            ActivationMessage = _license.LastActivationMessage.ToUpper();
        }
        
        #endregion
    }
}
