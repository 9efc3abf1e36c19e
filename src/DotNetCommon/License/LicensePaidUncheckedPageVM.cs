/*
 * Wizard page view model whose only addition is a localized description string, with the product
 * name filled into the template's first placeholder.
 */
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using System.Text;

namespace DotNetCommon.License
{
    class LicensePaidUncheckedPageVM : LicensePage
    {
        public LicensePaidUncheckedPageVM(LicenseInfo licenseInfo) : base(licenseInfo)
        {
        }
        public string Description
        {
            get { return string.Format(DTLocalization.GetString(9206), "DAEMON Tools Lite"); }
        }
    }
}
