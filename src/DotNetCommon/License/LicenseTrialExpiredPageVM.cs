/*
 * Wizard page view model that only forwards the license info to LicensePage.
 */
namespace DotNetCommon.License
{
    class LicenseTrialExpiredPageVM : LicensePage
    {
        public LicenseTrialExpiredPageVM(LicenseInfo licenseInfo) : base(licenseInfo) { }
    }
}
