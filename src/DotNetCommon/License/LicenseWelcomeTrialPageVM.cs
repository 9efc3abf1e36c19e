/*
 * Backs the page for a running trial. The heading, action text and buy link switch on whether the
 * license info marks this as an update trial. Every string is built on each get, so it reflects
 * the current license info rather than a cached copy.
 */
using JalraLia.NET.Common.Localization;
using System.Text;
using System.Windows;

namespace DotNetCommon.License
{
    class LicenseWelcomeTrialPageVM : LicensePage
    {
        public LicenseWelcomeTrialPageVM(LicenseInfo licenseInfo) : base(licenseInfo) { }

        public string ThankYou
        {
            get 
            {
                if (_licenseInfo.IsTryUpdateVersion)
                    return string.Format(DTLocalization.GetString(9171), "DAEMON Tools Lite " + 12.ToString() + "." + 2.ToString());
                return string.Format(DTLocalization.GetString(9170), "DAEMON Tools Lite"); 
            }
        }

        public string ThankYouDescription
        {
            get
            {
                return DTLocalization.GetString(4991);
            }
        }

        public string UpdateActivateDescription
        {
            get
            {
                var days = _licenseInfo.TrialDaysLeft;
                // TrialDaysLeft goes into {0} as text; for example, 5 days puts "5" into the
                // localized template.
                return string.Format(DTLocalization.GetString(9085), days.ToString());
            }
        }

        public string ForFree
        {
            get
            {
                return DTLocalization.GetString(9084);
            }
        }

        public string TrialActionDescription
        {
            get
            {
                if (_licenseInfo.IsTryUpdateVersion)
                    return string.Format(DTLocalization.GetString(9168), "DAEMON Tools Lite");
                return string.Format(DTLocalization.GetString(9167), "DAEMON Tools Lite");
            }
        }

        public override string GetBuyUrl()
        {
            // Update trials get a cart link carrying the existing serial as a query value; all
            // others get the plain buy link with the product abbreviation.
            if (_licenseInfo.IsTryUpdateVersion)
                return string.Format("https://www.shop.example/cart/set_upgrade?config[type]=update&config[serial]={0}", _licenseInfo.GetExistingSerial());
            else
                return string.Format("https://www.shop.example/cart/buy_check?abbr={0}", "DTLite");
        }

        public bool IsTryUpdate { get { return _licenseInfo.IsTryUpdateVersion; } }

        public string CloseButtonText { get { return DTLocalization.GetString(4682); } }
        public string BuyNowButtonText{ get { return DTLocalization.GetString(4954); } }

    }
}
