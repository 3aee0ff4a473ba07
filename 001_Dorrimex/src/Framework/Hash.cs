/*
 * Static helpers that compute SHA-256 digests of a file or a byte array, convert bytes to and from
 * uppercase hex text, compare byte arrays element by element, and copy a string's UTF-16 code
 * units to and from raw bytes.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Dorrimex.Framework
{
    internal static class Hash
    {
        public static byte[] GetSha256(string filePath)
        {
            using (var sha256 = SHA256.Create())
            {
                using (var stream = new BufferedStream(File.OpenRead(filePath), 1200000))
                    return sha256.ComputeHash(stream);
            }
        }

        public static byte[] GetSha256(byte[] bytes)
        {
            using (var sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(bytes);
            }
        }

        public static byte[] HexStringToBytes(string hexString)
        {
            // Reads two hex digits at each even index, so "0AFF" becomes {0x0A, 0xFF}. The input
            // must have even length, because an odd length makes the last Substring run past the
            // end and throw.
            return Enumerable.Range(0, hexString.Length)
                .Where(x => x % 2 == 0)
                .Select(x => Convert.ToByte(hexString.Substring(x, 2), 16))
                .ToArray();
        }

        public static string BytesToHexString(byte[] bytes)
        {
            // BitConverter produces "0A-FF", and dropping the dashes gives "0AFF", the form
            // HexStringToBytes reads back.
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        public static bool Equals(byte[] hash1, byte[] hash2)
        {
            return ((IStructuralEquatable) hash1).Equals(hash2, StructuralComparisons.StructuralEqualityComparer);
        }

        public static byte[] StringToBytes(string value)
        {
            // Two bytes per char in the machine's byte order; on little-endian hardware "AB"
            // becomes 41 00 42 00.
            var bytes = new byte[value.Length * sizeof(char)];
            Buffer.BlockCopy(value.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        public static string BytesToString(byte[] bytes)
        {
            // The byte count must be even. For 5 bytes the buffer holds 2 chars (4 bytes), so
            // copying all 5 throws.
            var chars = new char[bytes.Length / sizeof(char)];
            Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }
        
    }
}
