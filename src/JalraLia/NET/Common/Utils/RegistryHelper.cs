using System;
using System.Reflection;
using Microsoft.Win32;

namespace JalraLia.NET.Common.Utils
{
    /// <summary>
    /// Reads and writes the application's settings in the registry under
    /// HKEY_CURRENT_USER\ProductKeyPath. A namespace names a subkey of it, such as "Config" or
    /// @"Config\CustomFolders"; the empty namespace is the product key itself. A missing key or
    /// value reads as the given default.
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// The product key below HKEY_CURRENT_USER. The application sets it at start; until then
        /// it is "Software\" followed by the name of the program.
        /// </summary>
        public static string ProductKeyPath = @"Software\" + (Assembly.GetEntryAssembly() ?? typeof(RegistryHelper).Assembly).GetName().Name;

        /// <summary>
        /// The value is read as it is stored; names such as %USERPROFILE% are not expanded.
        /// </summary>
        public static string GetString(string ns, string name, string defaultValue, bool expandEnvironmentNames = false)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath(ns)))
            {
                object value = key?.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                return value == null ? defaultValue : value.ToString();
            }
        }

        /// <summary>
        /// A flag is stored as a number; any value other than 0 reads as true.
        /// </summary>
        public static bool GetBool(string ns, string name, bool defaultValue)
        {
            object value = GetValue(ns, name, null);
            return value == null ? defaultValue : Convert.ToInt32(value) != 0;
        }

        public static object GetValue(string ns, string name, object defaultValue)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath(ns)))
            {
                return key == null ? defaultValue : key.GetValue(name, defaultValue);
            }
        }

        public static void SetString(string ns, string name, string value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath(ns)))
            {
                key.SetValue(name, value, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Stores a flag as 1 or 0, other numbers as they are, and anything else as its text.
        /// </summary>
        public static void SetValue(string ns, string name, object value)
        {
            if (value is bool flag)
                value = flag ? 1 : 0;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath(ns)))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// Removing a value that does not exist does nothing.
        /// </summary>
        public static void DeleteValue(string ns, string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath(ns), true))
            {
                key?.DeleteValue(name, false);
            }
        }

        private static string KeyPath(string ns)
        {
            return string.IsNullOrEmpty(ns) ? ProductKeyPath : ProductKeyPath + @"\" + ns;
        }
    }
}
