/*
 * Wizard page view model that adds nothing to the base LicensePage.
 */
namespace DotNetCommon.License
{
    class LicenseNewUserOrSubscriptionVM : LicensePage
    {
        public LicenseNewUserOrSubscriptionVM(LicenseInfo licenseInfo) : base(licenseInfo) { }
    }
}
