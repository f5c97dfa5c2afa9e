/*
 * Encrypts strings with Windows DPAPI for the current user and stores the result as uppercase hex.
 * Unprotect reverses both steps. The fixed entropy array must be identical in both calls, and only
 * the same Windows user can decrypt.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace TaldaDor.SecureOutlook
{
    public static class TokenProtection
    {
        private static byte[] _aditionalEntropy = { 0, 0, 0, 0, 0 };

        /// <summary>
        /// Null and empty input both return an empty string, never null.
        /// </summary>
        public static string Protect(string token)
        {
            string protectedToken = null;

            if (!string.IsNullOrEmpty(token))
            {
                protectedToken = convertToHexString(ProtectedData.Protect(Encoding.UTF8.GetBytes(token), _aditionalEntropy, DataProtectionScope.CurrentUser));
            }
            else
            {
                protectedToken = string.Empty;
            }
            return protectedToken;
        }

        /// <summary>
        /// Null returns null and empty returns empty. Other input is hex-decoded, decrypted and
        /// read as UTF-8, and DPAPI throws if the bytes were not protected for this user with the
        /// same entropy.
        /// </summary>
        public static string Unprotect(string token)
        {
            string unprotectedToken = null;

            if (token != null)
            {
                if (!string.IsNullOrEmpty(token))
                {
                    byte[] data = ProtectedData.Unprotect(convertFromHexString(token), _aditionalEntropy, DataProtectionScope.CurrentUser);
                    unprotectedToken = Encoding.UTF8.GetString(data);
                }
                else
                {
                    unprotectedToken = string.Empty;
                }
            }
            return unprotectedToken;
        }

        /// <summary>
        /// Each byte becomes two uppercase digits; for example, 10 becomes "0A".
        /// </summary>
        private static string convertToHexString(byte[] data)
        {
            string hexString = string.Empty;
            foreach (byte b in data)
            {
                hexString += b.ToString("X2");
            }
            return hexString;
        }

        /// <summary>
        /// Reads two characters per byte, so "0A" gives 10. An odd-length string makes the last
        /// Substring call throw.
        /// </summary>
        private static byte[] convertFromHexString(string data)
        {
            byte[] bytes = new byte[data.Length / 2];
            int j = 0;
            for (int i = 0; i < data.Length; i += 2)
            {
                string s = data.Substring(i, 2);
                bytes[j] = (byte)Convert.ToInt16(s, 16);
                j++;
            }
            return bytes;
        }
    }
}
