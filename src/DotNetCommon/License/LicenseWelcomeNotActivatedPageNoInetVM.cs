/*
 * Lets the user retry license activation from this wizard page. The command runs an online
 * activation check through the engine and loads the result into the shared license info. On a
 * clean result it refreshes the page and moves the wizard to the offer page or the finish page;
 * any other result goes to the base error handler.
 */
using JalraLia.NET.Common.Localization;
using System.Windows.Input;

namespace DotNetCommon.License
{
    class LicenseWelcomeNotActivatedPageNoInetVM : LicensePage
    {
        public LicenseWelcomeNotActivatedPageNoInetVM(LicenseInfo licenseInfo) : base(licenseInfo) { }

        JalraLia.NET.Common.Utils.Clases.RelayCommand _retryActivationCommand;
        public ICommand RetryActivationCommand
        {
            get
            {
                // Created on first access and reused for later bindings.
                if (_retryActivationCommand == null)
                    _retryActivationCommand = new JalraLia.NET.Common.Utils.Clases.RelayCommand(RetryActivation);
                return _retryActivationCommand;
            }
        }

        public void RetryActivation()
        {
            EngineLib.TCheckingResultInfo checkingResult;
            Utils.EngineHelper.DaemonEngine.CheckActivation(EngineLib.TCheckType.Online, out checkingResult);
            _licenseInfo.GetLicenseInfo(checkingResult);

            if (_licenseInfo.IsCheckActivationClean())
            {
                RefreshLicenseInfo();
                if (!string.IsNullOrEmpty(_licenseInfo.OfferHtml))
                    OnShowWizardPageAction(LicenseWizardActions.LicenseErrorWithOffer);
                else
                    OnShowWizardPageAction(LicenseWizardActions.Finish);
            }
            else
            {
                CheckLicenseError(true);
            }
        }
    }
}
