/*
 * Backs the wizard's final page, exposing localized thank-you and info text plus a fixed account
 * link; it has no commands and keeps no state of its own.
 */
using JalraLia.NET.Common.Localization;
using System.Text;

namespace DotNetCommon.License
{
    class LicenseFinishPageVM : LicensePage
    {
        public LicenseFinishPageVM(LicenseInfo licenseInfo) : base(licenseInfo) {
        }

        public string ThankYou
        {
            // The product name fills {0} in the localized template.
            get { return string.Format(DTLocalization.GetString(9285),"DAEMON Tools Lite"); }
        }

        public string ThankYouDescription
        {
            get { return ""; }
        }
        
        public string AdditionalInfo
        {
            get { return DTLocalization.GetString(9155); }
        }

        public string VisitAccountLink
        {
            get { return "https://www.shop.example/account/serials"; }
        }
    }
}
