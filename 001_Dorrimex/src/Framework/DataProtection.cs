/*
 * Wraps Windows DPAPI (ProtectedData) with machine scope, so data protected here can be
 * unprotected by any account on the same computer, but not on a different computer. The byte
 * methods let exceptions pass through. The string methods convert text to UTF-8, store the
 * protected bytes as Base64, and return an empty string for empty input or any failure.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Dorrimex.Framework
{
    /// <summary>
    /// Helper for simple data encryption/decryption.
    /// </summary>
    internal static class DataProtection
    {
        /// <summary>
        /// Passed as the optional entropy to every call. Protecting and unprotecting must use this
        /// same array, or Unprotect fails.
        /// </summary>
        private static readonly byte[] Entropy = { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07 };

        public static byte[] ProtectBytes(byte[] unprotectedBytes)
        {
            return ProtectedData.Protect(unprotectedBytes, Entropy, DataProtectionScope.LocalMachine);
        }

        public static byte[] UnprotectBytes(byte[] protectedBytes)
        {
            return ProtectedData.Unprotect(protectedBytes, Entropy, DataProtectionScope.LocalMachine);
        }

        public static string ProtectString(string unprotectedString)
        {
            if (string.IsNullOrEmpty(unprotectedString))
            {
                return string.Empty;
            }

            try
            {
                var utf8Teks = Encoding.UTF8.GetBytes(unprotectedString);
                var encryptedBytes = ProtectedData.Protect(utf8Teks, Entropy, DataProtectionScope.LocalMachine);
                return Convert.ToBase64String(encryptedBytes);
            }
            catch (Exception)
            {
                // A failure returns the same empty string as an empty input does.
                return string.Empty;
            }
        }

        public static string UnprotectString(string protectedString)
        {
            if (string.IsNullOrEmpty(protectedString))
            {
                return string.Empty;
            }

            try
            {
                var encryptedBytes = Convert.FromBase64String(protectedString);
                var unprotectedBytes = ProtectedData.Unprotect(encryptedBytes, Entropy, DataProtectionScope.LocalMachine);
                return Encoding.UTF8.GetString(unprotectedBytes);
            }
            catch (Exception)
            {
                // Input that isn't Base64, or was protected on another machine or with other
                // entropy, ends here and yields an empty string.
                return string.Empty;
            }
        }
    }
}
