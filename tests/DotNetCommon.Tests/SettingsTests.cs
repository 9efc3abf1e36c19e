/*
 * Checks that Settings reads its custom folder paths from the registry key of the product. A
 * random company name is used so the test writes only to a fresh key under the current user. Every
 * static it changes is restored and its key tree deleted in finally.
 */
using System;
using DotNetCommon.Utils;
using JalraLia.NET.Common.Utils;
using Microsoft.Win32;
using Xunit;

namespace DotNetCommon.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void CustomFoldersComeFromTheProductKeyWithATrailingBackslash()
        {
            // Both values are static and shared, so they are saved here and restored after the
            // test.
            var company = Settings.COMPANY_NAME;
            var productKey = RegistryHelper.ProductKeyPath;
            Settings.COMPANY_NAME = "DotNetCommonTests" + Guid.NewGuid().ToString("N");
            // The same key the application start hands to the registry helper.
            RegistryHelper.ProductKeyPath = Settings.RegistryKeySettingsProduct();
            try
            {
                // Before anything is written, the VHD folder falls back to the default images
                // folder.
                Assert.Equal(Settings.DefaultImagesFolder, Settings.VHDCustomFolder);

                RegistryHelper.SetValue(Settings.NAMESPACE_CUSTOM_FOLDERS, Settings.CONFIG_CUSTOM_FOLDER_ENABLED, true);
                RegistryHelper.SetString(Settings.NAMESPACE_CUSTOM_FOLDERS, Settings.CONFIG_CUSTOM_FOLDER_VHD, @"D:\VHD");
                RegistryHelper.SetString(Settings.NAMESPACE_CUSTOM_FOLDERS, Settings.CONFIG_CUSTOM_FOLDER_TC, @"D:\TC\");

                // A stored path without a trailing backslash gets one added. One that already ends
                // with it, as for TC, is not given a second.
                Assert.Equal(@"D:\VHD\", Settings.VHDCustomFolder);
                Assert.Equal(@"D:\TC\", Settings.TCCustomFolder);
            }
            finally
            {
                // Deletes the whole company key; false keeps it from throwing if the key was never
                // created.
                Registry.CurrentUser.DeleteSubKeyTree(Settings.RegistryKeySettingsCompany(), false);
                Settings.COMPANY_NAME = company;
                RegistryHelper.ProductKeyPath = productKey;
            }
        }
    }
}
