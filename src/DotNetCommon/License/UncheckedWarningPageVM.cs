/*
 * Wizard page view model exposing one localized description, with the product name as the
 * template's first placeholder.
 */
using System.Text;

namespace DotNetCommon.License
{
    class UncheckedWarningPageVM : LicensePage
    {
        public UncheckedWarningPageVM(LicenseInfo licenseInfo) : base(licenseInfo)
        {
        }

        public string Description
        {
            get { return string.Format(JalraLia.NET.Common.Localization.DTLocalization.GetString(6032), "DAEMON Tools Lite"); }
        }
    }
}
