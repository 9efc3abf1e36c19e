/*
 * Adds the info page's view model on top of LicensePage. It fills in the expiry caption and date
 * from the shared LicenseInfo. It can also rerun an online activation check and pick the next
 * wizard page from the result. The constructor refreshes again after the base constructor has
 * already run the same override.
 */
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using DotNetCommon.Utils;

namespace DotNetCommon.License
{
    internal class LicenseInfoPageVM : LicensePage
    {
        public LicenseInfoPageVM(LicenseInfo licenseInfo) : base(licenseInfo)
        {
            RefreshLicenseInfo();
        }

        /// <summary>
        /// Extends the base refresh. The base constructor calls it first, before this class's
        /// constructor body runs.
        /// </summary>
        protected override void RefreshLicenseInfo()
        {
            base.RefreshLicenseInfo();

            if (IsSubscriptionLicense)
            {
                ExpiresCaption = DTLocalization.GetString(DTStringID.DSNetStr_Offer_ExpireDate);
                return;
            }

            // Paid licenses keep whatever caption and date they already had; only the other
            // license types set them here.
            if(_licenseInfo.LicenseType != EngineLib.TLicenseType.ltPaid)
            {
                if (_licenseInfo.TrialDaysLeft == 0)
                {
                    ExpiresCaption = DTLocalization.GetString(DTStringID.DSNetStr_Dialog_Welcome_TrialExpired);
                    ExpiresCaption = "";
                }
                else
                {
                    // Takes today at midnight and adds the remaining days. For example, 5 days
                    // left gives the date five days from today, printed in the current culture's
                    // short date pattern.
                    var now = new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
                    var date = now.AddDays(_licenseInfo.TrialDaysLeft);
                    ExpiresDate = date.ToString("d");
                    ExpiresCaption = DTLocalization.GetString(DTStringID.DSNetStr_Offer_ExpireDate);
                }

            }
        }

        private string _expiresCaption;

        public string ExpiresCaption
        {
            get
            {
                return _expiresCaption;
            }
            set
            {
                if (value == _expiresCaption)
                {
                    return;
                }
                _expiresCaption = value;
                OnPropertyChanged("ExpiresCaption");
            }
        }

        /// <summary>
        /// Follows the same flow as the base check-activation command, except that a clean result
        /// with no offer goes to Finish instead of Close; every other result is routed by
        /// CheckLicenseError.
        /// </summary>
        public void OnRefreshActivation()
        {
            EngineHelper.DaemonEngine.CheckActivation(EngineLib.TCheckType.Online, out var tResultInfo);

            _licenseInfo.GetLicenseInfo(tResultInfo);

            if (_licenseInfo.IsCheckActivationClean())
            {
                RefreshLicenseInfo();
                if (!string.IsNullOrEmpty(_licenseInfo.OfferHtml))
                {
                    OnShowWizardPageAction(LicenseWizardActions.LicenseErrorWithOffer);
                    return;
                }
                else
                {
                    OnShowWizardPageAction(LicenseWizardActions.Finish);
                }
                return;
            }

            CheckLicenseError(true);
        }
    }

    /// <summary>
    /// Adds nothing to LicensePage; the base constructor does the refresh.
    /// </summary>
    internal class LicenseConfirmSubscriptionUserPageVM : LicensePage
    {
        public LicenseConfirmSubscriptionUserPageVM(LicenseInfo licenseInfo) : base(licenseInfo)
        {
            
        }
    }
}
