/*
 * Backs a page for an install that is not yet activated and offers two paths: activating a free
 * license or retrying an online activation check. _isActivated records a successful free
 * activation. If the page closes without one, OnClosed runs the free activation itself. Both paths
 * load the engine result into the shared license info before choosing the next wizard page.
 */
using JalraLia.NET.Common.Localization;
using System;
using System.Windows.Input;

namespace DotNetCommon.License
{
    class LicenseWelcomeNotActivatedPageVM : LicensePage
    {
        /// <summary>
        /// Set only after a clean free activation or a connection error; OnClosed reads it to
        /// decide whether to activate.
        /// </summary>
        bool _isActivated;
        public LicenseWelcomeNotActivatedPageVM(LicenseInfo licenseInfo) : base(licenseInfo) { }

        private void OnActivateTrialCommand()
        {
            EngineLib.TCheckingResultInfo trialCheckingResult;
            Utils.EngineHelper.DaemonEngine.ActivateLicense(EngineLib.TLicenseType.ltFree, "", "", out trialCheckingResult);
            _licenseInfo.GetLicenseInfo(trialCheckingResult);

            // A connection error counts as success here. For example, a result of
            // lcrConnectionError with a non-clean check still sets _isActivated and then closes
            // the wizard or shows the offer.
            if (_licenseInfo.IsCheckActivationClean() || trialCheckingResult.Result == EngineLib.TLicenseCheckingResult.lcrConnectionError)
            {
                _isActivated = true;

                uint msg = BaseApp.RegisterWindowMessage("{0096367B-A96C-4803-91A0-733D59AB6220}");
                BaseApp.PostMessage(new IntPtr(0xFFFF), msg, 0, 0);

                if (!string.IsNullOrEmpty(_licenseInfo.OfferHtml))
                {
                    OnShowWizardPageAction(LicenseWizardActions.LicenseErrorWithOffer);
                }
                else
                {
                    OnShowWizardPageAction(LicenseWizardActions.Close);
                }
            }
            else
            {
                // Any other failure is passed to the base handler and leaves _isActivated false.
                CheckLicenseError(true);
            }
        }

        /// <summary>
        /// Closing the page without a successful activation runs the free activation here. If that
        /// fails, CheckLicenseError(true) is called from within the closing path.
        /// </summary>
        public override void OnClosed()
        {
            if (!_isActivated)
                OnActivateTrialCommand();

        }

        JalraLia.NET.Common.Utils.Clases.RelayCommand _ActivateTrialCommand;
        public ICommand ActivateTrialCommand
        {
            get
            {
                if (_ActivateTrialCommand == null)
                    _ActivateTrialCommand = new JalraLia.NET.Common.Utils.Clases.RelayCommand(OnActivateTrialCommand);
                return _ActivateTrialCommand;
            }
        }

        JalraLia.NET.Common.Utils.Clases.RelayCommand _retryActivationCommand;
        public ICommand RetryActivationCommand
        {
            get
            {
                if (_retryActivationCommand == null)
                    _retryActivationCommand = new JalraLia.NET.Common.Utils.Clases.RelayCommand(RetryActivation);
                return _retryActivationCommand;
            }
        }

        public void RetryActivation()
        {
            EngineLib.TCheckingResultInfo checkingResult;
            // Same online retry as the no-internet page: a clean check refreshes the page and goes
            // to the offer or finish page.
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

        public bool IsTryButtonVisible
        {
            // Always true; the try button has no condition.
            get { return true; }
        }


    }
}
