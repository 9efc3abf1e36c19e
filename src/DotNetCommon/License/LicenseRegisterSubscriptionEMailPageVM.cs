/*
 * Wizard page view model with nothing beyond the base LicensePage constructor.
 */
namespace DotNetCommon.License
{
    class LicenseRegisterSubscriptionEMailPageVM : LicensePage
    {
        public LicenseRegisterSubscriptionEMailPageVM(LicenseInfo licenseInfo) : base(licenseInfo) { }
     }
}
