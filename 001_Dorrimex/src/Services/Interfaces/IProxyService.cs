/*
 * Declares applying a proxy with optional credentials, or restoring the default proxy.
 */
using Dorrimex.Enums;

namespace Dorrimex.Services.Interfaces
{
    interface IProxyService
    {
        bool SetProxy(ProxyType type, string server, int port, bool useAuth, string user, string password);
        void SetDefaultProxy();
    }
}
