/*
 * Edits proxy settings in a screen that supports validation. The settings constructor loads every
 * field through its property setter and decrypts the stored password into a SecureString. Server
 * and Port are validated only while the type is Manual: switching to Manual validates at once and
 * attaches handlers that revalidate on every Server or Port change, and any other type detaches
 * them and clears their errors. Closing writes all values back in one deferred-change scope,
 * protecting the password again before it is stored.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using System.Threading;
using System.ComponentModel.DataAnnotations;
using System.Security;
using Dorrimex.Enums;
using Dorrimex.Framework;
using Dorrimex.Framework.Validation;
using Dorrimex.Services.Interfaces;
using Dorrimex.Properties;
using Zalrevel.Extensions;

namespace Dorrimex.ViewModels.Settings.Utilities
{
    internal sealed class ProxyViewModel : ValidatableScreen
    {
        private readonly ISettingsService _settings;
        private ProxyType _proxyType;
        private string _server;
        private string _port;
        private bool _useAuth;
        private string _user;
        private SecureString _password;

        /// <summary>
        /// Sets the window title; the settings constructor chains here first.
        /// </summary>
        public ProxyViewModel()
        {
            DisplayName = Resources.Proxy_Title;
        }

        public ProxyViewModel(ISettingsService settings)
            : this()
        {
            _settings = settings;
            // Going through the setter means a saved Manual type validates and attaches the
            // handlers at this point, while Server and Port are still null. The assignments that
            // follow then revalidate through the handlers. If the saved type equals the field's
            // default enum value, the setter returns early and validation is not touched.
            ProxyType = _settings.ProxyType;
            Server = _settings.ProxyServer;
            Port = _settings.ProxyPort.ToString();
            UseAuth = _settings.ProxyUseAuth;
            User = _settings.ProxyUser;
            // The stored value is decrypted to plain text and then copied into a SecureString for
            // the password box.
            string password = DataProtection.UnprotectString(_settings.ProxyPassword);
            Password = password.FromPlainString();
        }

        public ProxyType ProxyType
        {
            get => _proxyType;
            set
            {
                if (value == _proxyType)
                    return;

                _proxyType = value;

                // For non-manual types the Server and Port errors are cleared and the handlers
                // detached, so stale errors cannot block the form.
                if (_proxyType != ProxyType.Manual)
                {
                    PropertyChangedEventManager.RemoveHandler(this, ValidationHandler, nameof(Server));
                    PropertyChangedEventManager.RemoveHandler(this, ValidationHandler, nameof(Port));
                    ClearErrors(nameof(Server));
                    ClearErrors(nameof(Port));
                }
                else
                {
                    // Validation runs before the handlers are attached so that the current Server
                    // and Port errors show immediately, not only after the next edit.
                    Validate();
                    PropertyChangedEventManager.AddHandler(this, ValidationHandler, nameof(Server));
                    PropertyChangedEventManager.AddHandler(this, ValidationHandler, nameof(Port));
                }

                NotifyOfPropertyChange(() => ProxyType);
            }
        }

        /// <summary>
        /// RequiredAttribute rejects null, empty and whitespace-only text by default.
        /// </summary>
        [Required]
        public string Server
        {
            get => _server;
            set
            {
                if (value == _server)
                    return;

                _server = value;
                NotifyOfPropertyChange(() => Server);
            }
        }

        [PortValidation]
        public string Port
        {
            get => _port;
            set
            {
                if (value == _port)
                    return;

                _port = value;
                NotifyOfPropertyChange(() => Port);
            }
        }

        public bool UseAuth
        {
            get => _useAuth;
            set
            {
                if (value == _useAuth)
                    return;

                _useAuth = value;
                NotifyOfPropertyChange(() => UseAuth);
            }
        }

        public string User
        {
            get => _user;
            set
            {
                if (value == _user)
                    return;

                _user = value;
                NotifyOfPropertyChange(() => User);
            }
        }

        public SecureString Password
        {
            get => _password;
            set
            {
                // SecureString does not override Equals, so this is a reference check; a new
                // instance with the same characters still counts as a change.
                if (Equals(value, _password))
                    return;

                _password = value;
                NotifyOfPropertyChange(() => Password);
            }
        }

        public override Task TryCloseAsync(bool? dialogResult = null)
        {
            // Parsing happens before any write. Port is validated only for a manual proxy (leaving
            // manual clears its errors), so a port box left unparsable keeps the saved port.
            int port = int.TryParse(Port, out var parsed) ? parsed : _settings.ProxyPort;

            // The six writes are grouped inside the scope returned by DeferChanging, which the
            // using block disposes even if one of the writes throws.
            using (_settings.DeferChanging())
            {
                _settings.ProxyType = ProxyType;
                _settings.ProxyServer = Server;
                _settings.ProxyPort = port;
                _settings.ProxyUseAuth = UseAuth;
                _settings.ProxyUser = User;
                // The password is made plain only to pass it to ProtectString, so the stored
                // setting holds the protected form.
                _settings.ProxyPassword = DataProtection.ProtectString(Password.ToPlainString());
            }

            return base.TryCloseAsync(dialogResult);
        }

        /// <summary>
        /// Any Server or Port change re-runs full validation of the screen, not just of the
        /// property that changed.
        /// </summary>
        private void ValidationHandler(object sender, PropertyChangedEventArgs args)
        {
            Validate();
        }
    }
}
