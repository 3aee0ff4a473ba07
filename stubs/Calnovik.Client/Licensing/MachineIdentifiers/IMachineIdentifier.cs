// Stand-in for the machine identifier interface of the maker's client library, written from the calls this program makes.
namespace Calnovik.Client.Licensing.MachineIdentifiers
{
    /// <summary>
    /// One hardware value that goes into the machine id.
    /// </summary>
    public interface IMachineIdentifier
    {
        /// <summary>
        /// Returns the value, or an empty string when the machine reports none.
        /// </summary>
        string GetIdentifier();
    }
}
