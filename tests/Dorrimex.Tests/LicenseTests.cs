/*
 * Exercises the licence object against a real file store in a throwaway temp folder. Each test
 * builds a License wired to a ProductLicenseManager and a FileLicenseStore, sometimes plants a
 * licence file first, and then checks the status, edition and messages. The constructor creates a
 * separate folder and machine id for every test, and Dispose deletes the folder with its contents,
 * so no licence file carries over between tests. The forged-file helper writes a licence that is
 * well formed but signed with a freshly generated key, so only the signature check can reject it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using Calnovik.Client.Licensing;
using Calnovik.Client.Licensing.LicenseStores;
using Calnovik.Shared.Licensing;
using Dorrimex.Core;
using Dorrimex.Core.Messages;
using Dorrimex.Framework.Licensing;
using Dorrimex.Properties;
using Dorrimex.ViewModels.About;
using Dorrimex.ViewModels.About.License;
using Newtonsoft.Json;
using Xunit;

namespace Dorrimex.Tests
{
    public class LicenseTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so every test gets its own GUID-named store
        /// folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// The same id goes into the manager and into the forged activation info, so a forged
        /// licence can only fail on its signature, not on a machine mismatch.
        /// </summary>
        private readonly Guid _machineId = Guid.NewGuid();
        /// <summary>
        /// Shared with every License built here, so a test can subscribe a listener and see what
        /// the licence publishes.
        /// </summary>
        private readonly EventAggregator _eventAggregator = new EventAggregator();

        public LicenseTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The delete is recursive because tests leave License.lic in the folder.
            Directory.Delete(_folder, true);
        }

        // As AppBootstrapper joins them, with the store in a temp folder.
        private License NewLicense()
        {
            return new License(new ProductLicenseManager(Global.PublicKey, _machineId, new FileLicenseStore(_folder)), _eventAggregator);
        }

        /// <summary>
        /// A lifetime licence for this machine, signed with a key that is not the product's.
        /// </summary>
        private string WriteForgedLicense()
        {
            // Serialized once and stored as this same string, so the signed bytes and the text in
            // the file are identical; only the signing key differs from a genuine licence.
            var activationInfo = JsonConvert.SerializeObject(new { ProductKey = "ABCDE-ABCDE-ABCDE-ABCDE-ABCDE-ABCDE", Type = ProductKeyType.Lifetime, MachineId = _machineId });
            // A new 2048-bit key on each call, which is not the product's, so checking the
            // signature against Global.PublicKey has to fail.
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                var signature = rsa.SignData(Encoding.UTF8.GetBytes(activationInfo), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var info = new ProductLicenseInfo { ActivationInfo = activationInfo, Signature = Convert.ToBase64String(signature) };
                // The file name the tests treat as the store's licence file; the activation test
                // checks that this same name is still absent.
                var path = Path.Combine(_folder, "License.lic");
                File.WriteAllText(path, JsonConvert.SerializeObject(info));
                return path;
            }
        }

        [Fact]
        public void FreshStartWithoutLicenceFileIsFreeAndNotFound()
        {
            // No LoadFromDisk call is needed: the freshly built instance already reports NotFound.
            var license = NewLicense();

            Assert.Equal(LicenseStatus.NotFound, license.Status);
            Assert.Equal(ProductEdition.Free, license.ProductEdition);
            Assert.Null(license.ProductLicense);
            Assert.Equal(string.Empty, license.LastActivationMessage);
        }

        [Fact]
        public async Task KeyAndTrialActivationFromTheActivationScreenAreRefused()
        {
            var license = NewLicense();
            var changes = 0;
            license.ActivatingChanged += (s, e) => changes++;
            // Activating the screen through IActivate, as a Caliburn conductor would, makes it
            // show the activation page as its active item.
            var screen = new LicenseViewModel(license, null, null);
            await ((IActivate)screen).ActivateAsync(CancellationToken.None);
            var activation = Assert.IsType<ActivationViewModel>(screen.ActiveItem);
            Assert.True(activation.IsActive);

            activation.ProductKey = "ABCDE-ABCDE-ABCDE-ABCDE-ABCDE-ABCDE";
            Assert.True(activation.CanActivateProduct);
            // Called with false here and with true further down; per the test name, these are the
            // key activation and the trial activation.
            activation.ActivateProduct(false);

            // No licence server answers: the manager's fault is KeyNotGenerated.
            Assert.False(license.IsActivating);
            // ActivatingChanged fires twice per attempt, so after one attempt the count is 2 and
            // after the second it is 4, with IsActivating back to false each time.
            Assert.Equal(2, changes);
            Assert.Equal(Resources.Licensing_Error_Activating, license.LastActivationMessage);
            // The page shows the licence's last message upper-cased.
            Assert.Equal(Resources.Licensing_Error_Activating.ToUpper(), activation.ActivationMessage);
            Assert.Equal(ProductEdition.Free, license.ProductEdition);

            activation.ActivateProduct(true);

            Assert.False(license.IsActivating);
            Assert.Equal(4, changes);
            Assert.Equal(Resources.Licensing_Error_Activating.ToUpper(), activation.ActivationMessage);
            Assert.Equal(ProductEdition.Free, license.ProductEdition);
            Assert.Equal(LicenseStatus.NotFound, license.Status);
            // A refused activation must not leave a licence file behind.
            Assert.False(File.Exists(Path.Combine(_folder, "License.lic")));
        }

        [Fact]
        public void LicenceWhoseSignatureDoesNotVerifyIsInvalidAndFree()
        {
            var path = WriteForgedLicense();

            var license = NewLicense();

            // The signature fails, so the file counts as Invalid, the edition stays Free and no
            // ProductLicense is exposed.
            Assert.Equal(LicenseStatus.Invalid, license.Status);
            Assert.Equal(ProductEdition.Free, license.ProductEdition);
            Assert.Null(license.ProductLicense);

            // A file that is no licence at all is Invalid too (the callout offers deletion), not Error.
            File.WriteAllText(path, "not a licence");
            // Reloads the store in place on the same instance, with no new License built.
            license.LoadFromDisk();

            Assert.Equal(LicenseStatus.Invalid, license.Status);
            Assert.Equal(ProductEdition.Free, license.ProductEdition);
        }

        [Fact]
        public void DeletingTheLicenceReloadsAndTellsTheListeners()
        {
            var path = WriteForgedLicense();
            var license = NewLicense();
            var reloads = 0;
            // This counts the instance event and the listener counts the aggregator message, so
            // both notification paths are checked.
            license.LicenseReloaded += (s, e) => reloads++;
            var listener = new Listener();
            // The handler runs on the publishing thread, so no UI dispatcher is needed in the
            // test.
            _eventAggregator.SubscribeOnPublishedThread(listener);

            // Removes the file and reloads, so the status moves from Invalid back to NotFound.
            license.DeleteFromDisk();

            Assert.Equal(1, reloads);
            Assert.Equal(1, listener.Count);
            Assert.False(File.Exists(path));
            Assert.Equal(LicenseStatus.NotFound, license.Status);
            Assert.Equal(ProductEdition.Free, license.ProductEdition);
        }

        /// <summary>
        /// A handler that only counts how many reload messages it receives.
        /// </summary>
        private sealed class Listener : IHandle<LicenseReloadedMessage>
        {
            public int Count { get; private set; }

            public Task HandleAsync(LicenseReloadedMessage message, CancellationToken cancellationToken)
            {
                Count++;
                return Task.CompletedTask;
            }
        }
    }
}
