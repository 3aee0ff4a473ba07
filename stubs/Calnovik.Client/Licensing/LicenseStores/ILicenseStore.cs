// Stand-in for the licence store interface of the maker's client library, written from the calls this program makes.
namespace Calnovik.Client.Licensing.LicenseStores
{
    /// <summary>
    /// Where the stored licence text lives.
    /// </summary>
    public interface ILicenseStore
    {
        /// <summary>
        /// Returns the stored licence text, or null when none is stored.
        /// </summary>
        string Load();

        void Delete();
    }
}
