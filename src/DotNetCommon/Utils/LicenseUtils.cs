using DotNetCommon.App;

namespace DotNetCommon.Utils
{
    /// <summary>
    /// Licence checks made by the wizards before they create something the licence limits.
    /// </summary>
    public static class LicenseUtils
    {
        /// <summary>
        /// The licence feature that lifts the limit on virtual devices, as listed in
        /// LicenseViewModel.
        /// </summary>
        private const string UnlimitedDevicesFeature = "unlimited-virtual-drives";

        /// <summary>
        /// How many virtual devices may exist without that feature.
        /// </summary>
        private const int DevicesWithoutFeature = 4;

        /// <summary>
        /// True when one more virtual device may be added: always with the unlimited-devices
        /// feature activated, otherwise only while the bus service holds fewer devices than the
        /// limit.
        /// </summary>
        public static bool CheckForNewDevice()
        {
            if (BaseApp.IsFeatureActivated(UnlimitedDevicesFeature))
                return true;
            return BaseDSServiceApp.deviceManager.DevicesCount < DevicesWithoutFeature;
        }
    }
}
