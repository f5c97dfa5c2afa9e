/*
 * Reads and writes string values under one fixed per-user registry key, and creates that key on
 * first use.
 */
using Microsoft.Win32;

namespace TaldaDor.SecureOutlook
{
    public static class RegistryHelper
    {
        public static string ReadTaldaDorKey(string key, string defaultValue)
        {
            string value = defaultValue;
            // The key is opened read-only, but it is created when missing, so even a read can
            // create it.
            RegistryKey taldaDorKey = Registry.CurrentUser.OpenSubKey("Software\\TaldaDor\\Outlook Encryptor");
            if (taldaDorKey == null)
            {
                taldaDorKey = Registry.CurrentUser.CreateSubKey("Software\\TaldaDor\\Outlook Encryptor");
            }

            // A missing value yields defaultValue. Non-string values are returned through
            // ToString.
            object valueKey = taldaDorKey.GetValue(key);
            if (valueKey != null)
            {
                value = valueKey.ToString();
            }

            return value;
        }

        public static void WriteTaldaDorKey(string key, string value)
        {
            // Write access is requested here because SetValue fails on a key opened read-only;
            // CreateSubKey already returns a writable key.
            RegistryKey taldaDorKey = Registry.CurrentUser.OpenSubKey("Software\\TaldaDor\\Outlook Encryptor", true);
            if (taldaDorKey == null)
            {
                taldaDorKey = Registry.CurrentUser.CreateSubKey("Software\\TaldaDor\\Outlook Encryptor");
            }

            taldaDorKey.SetValue(key, value);
        }
    }
}
