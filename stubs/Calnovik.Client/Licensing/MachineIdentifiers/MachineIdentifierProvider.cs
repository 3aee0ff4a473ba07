// Stand-in for the machine id provider of the maker's client library, written from the calls this program makes.
using System;
using System.Linq;
using System.Text;
using Calnovik.Shared.Licensing;

namespace Calnovik.Client.Licensing.MachineIdentifiers
{
    public sealed class MachineIdentifierProvider
    {
        private readonly IMachineIdentifier[] _identifiers;

        public MachineIdentifierProvider(IMachineIdentifier[] identifiers)
        {
            _identifiers = identifiers;
        }

        /// <summary>
        /// The MD5 hash (16 bytes) of the identifiers joined with '|', as a Guid.
        /// </summary>
        public Guid GetMachineId()
        {
            string joined = string.Join("|", _identifiers.Select(identifier => identifier.GetIdentifier()));
            return new Guid(Utils.ComputeMd5Hash(Encoding.UTF8.GetBytes(joined)));
        }
    }
}
