/*
 * Static helpers read a whole stream or embedded resource into a string, synchronously or
 * asynchronously, and compute the MD5 digest of a byte array.
 */
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Calnovik.Shared.Licensing
{
    /// <summary> Contains static helper methods. </summary>
    public class Utils
    {
        public static string GetResourceString(string resourceName)
        {
            // The resource is looked up in the assembly whose code called this method. A missing
            // resource gives a null stream, which surfaces as ArgumentNullException. Disposing the
            // reader also closes the stream it wraps.
            return GetStringFromStream(Assembly.GetCallingAssembly().GetManifestResourceStream(resourceName));
        }

        public static string GetStringFromStream(Stream stream)
        {
            if (stream == null)
            {
                throw new System.ArgumentNullException(nameof(stream));
            }

            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        public static async Task<string> GetStringFromStreamAsync(Stream stream)
        {
            if (stream == null)
            {
                throw new System.ArgumentNullException(nameof(stream));
            }

            using (var reader = new StreamReader(stream))
            {
                return await reader.ReadToEndAsync().ConfigureAwait(false);
            }
        }

        public static byte[] ComputeMd5Hash(byte[] input)
        {
            MD5 md5Hasher = new MD5CryptoServiceProvider();
            return md5Hasher.ComputeHash(input);
        }
    }
}
