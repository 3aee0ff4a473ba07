/*
 * Applies the proxy settings to WebRequest.DefaultWebProxy, the static default used by web
 * requests that do not set their own proxy. The constructor applies the current settings once and
 * again whenever a changed setting name starts with "Proxy". If applying fails, the stored proxy
 * type is switched to Auto.
 */
using System;
using System.Linq;
using System.Net;
using Dorrimex.Enums;
using Dorrimex.Framework;
using Dorrimex.Framework.Logging;
using Dorrimex.Services.Interfaces;

namespace Dorrimex.Services.Implementations
{
    internal sealed class ProxyService : IProxyService
    {
        private readonly ILogger _logger;

        public ProxyService(ILogger logger, ISettingsService settings)
        {
            _logger = logger;
            settings.SettingsChanged += (sender, args) =>
            {
                if (args.PropertyNames.Any(x => x.StartsWith("Proxy")))
                {
                    SetProxy();
                }
            };
            SetProxy();

            void SetProxy()
            {
                // The stored password is unprotected through DataProtection just before it is
                // handed to SetProxy.
                if (!this.SetProxy(settings.ProxyType, settings.ProxyServer, settings.ProxyPort, settings.ProxyUseAuth, settings.ProxyUser, DataProtection.UnprotectString(settings.ProxyPassword)))
                {
                    // ProxyType starts with "Proxy", so if this change raises SettingsChanged the
                    // handler above applies the Auto setting.
                    using (settings.DeferChanging())
                    {
                        settings.ProxyType = ProxyType.Auto;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when an exception is thrown, such as when WebProxy cannot build a URI
        /// from server and port; a type outside the three cases leaves the default proxy unchanged
        /// and still returns true.
        /// </summary>
        public bool SetProxy(ProxyType type, string server, int port, bool useAuth, string user, string password)
        {
            try
            {
                switch (type)
                {
                    case ProxyType.Auto:
                        IWebProxy proxy = WebRequest.GetSystemWebProxy();
                        proxy.Credentials = CredentialCache.DefaultCredentials;
                        WebRequest.DefaultWebProxy = proxy;
                        break;
                    case ProxyType.Manual:
                        // Credentials are attached only when useAuth is set; user and password are
                        // otherwise ignored.
                        WebRequest.DefaultWebProxy = new WebProxy(server, port) { Credentials = useAuth ? new NetworkCredential(user, password) : null };
                        break;
                    case ProxyType.NoProxy:
                        WebRequest.DefaultWebProxy = null;
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Unable to set proxy.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same steps as the Auto case, but without the try block, so any exception reaches the
        /// caller.
        /// </summary>
        public void SetDefaultProxy()
        {
            IWebProxy proxy = WebRequest.GetSystemWebProxy();
            proxy.Credentials = CredentialCache.DefaultCredentials;
            WebRequest.DefaultWebProxy = proxy;
        }
    }
}
