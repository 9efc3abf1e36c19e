/*
 * Wizard page view model that supplies two localized strings, a thank-you heading and a
 * description, each with the product name in the first placeholder; it has no commands.
 */
using JalraLia.NET.Common.Localization;
using System.Text;

namespace DotNetCommon.License
{
    class LicenseTrialUncheckedPageVM : LicensePage
    {
        public LicenseTrialUncheckedPageVM(LicenseInfo licenseInfo) : base(licenseInfo)
        {
        }

        public string ThankYou
        {
            get { return string.Format(DTLocalization.GetString(9170), "DAEMON Tools Lite"); }
        }

        public string ThankYouDescription
        {
            get { return string.Format(DTLocalization.GetString(9209), "DAEMON Tools Lite"); }
        }
    }
}
