/*
 * Wizard page view model with no members of its own besides the constructor.
 */
namespace DotNetCommon.License
{
    class LicenseSubscriptionExpiredPageVM : LicensePage
    {
        public LicenseSubscriptionExpiredPageVM(LicenseInfo licenseInfo) : base(licenseInfo) { }
    }
}
