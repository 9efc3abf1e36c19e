using System;
using System.Security.Principal;
using Microsoft.Win32;

namespace JalraLia.NET.Common.AdminRightsFeatures
{
    /// <summary>
    /// Answers whether the process runs elevated, whether User Account Control is on, and which
    /// Windows version the machine runs.
    /// </summary>
    public static class UACHelper
    {
        private const string PoliciesSystemKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System";
        private const string CurrentVersionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";

        /// <summary>
        /// True when the process token is in the Administrators role. With UAC on, only an
        /// elevated process has that role, so this also tells whether the process is elevated.
        /// </summary>
        public static bool IsAdministrator
        {
            get
            {
                using (var identity = WindowsIdentity.GetCurrent())
                {
                    return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
                }
            }
        }

        /// <summary>
        /// Windows 8 is version 6.2; Environment.OSVersion reports at least that on Windows 8 and
        /// later even for a program without a compatibility manifest.
        /// </summary>
        public static bool IsWindows8OrHigher()
        {
            var os = Environment.OSVersion;
            return os.Platform == PlatformID.Win32NT && os.Version >= new Version(6, 2);
        }

        /// <summary>
        /// Environment.OSVersion stops at 6.2 for a program without a compatibility manifest, so the
        /// major version is read from the registry value Windows 10 and later write; the reported
        /// OS version is used where that value is missing.
        /// </summary>
        public static bool IsWindows10OrHigher()
        {
            var os = Environment.OSVersion;
            if (os.Platform != PlatformID.Win32NT)
            {
                return false;
            }
            using (var key = Registry.LocalMachine.OpenSubKey(CurrentVersionKey, false))
            {
                var major = key != null ? key.GetValue("CurrentMajorVersionNumber") : null;
                if (major is int)
                {
                    return (int)major >= 10;
                }
            }
            return os.Version.Major >= 10;
        }

        /// <summary>
        /// UAC exists from Windows Vista (6.0) on, and is on there unless the EnableLUA policy is 0.
        /// </summary>
        public static bool IsUACTurnedOn()
        {
            var os = Environment.OSVersion;
            if (os.Platform != PlatformID.Win32NT || os.Version.Major < 6)
            {
                return false;
            }
            using (var key = Registry.LocalMachine.OpenSubKey(PoliciesSystemKey, false))
            {
                var enableLua = key != null ? key.GetValue("EnableLUA") : null;
                if (enableLua is int)
                {
                    return (int)enableLua != 0;
                }
            }
            return true;
        }
    }
}
