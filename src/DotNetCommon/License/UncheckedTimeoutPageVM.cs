/*
 * Backs a page whose retry command runs an online activation check and loads the result into the
 * shared license info.
 */
using JalraLia.NET.Common.Localization;
using System.Windows.Input;

namespace DotNetCommon.License
{
    class UncheckedTimeoutPageVM : LicensePage
    {
        public UncheckedTimeoutPageVM(LicenseInfo licenseInfo) : base(licenseInfo) { }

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
            Utils.EngineHelper.DaemonEngine.CheckActivation(EngineLib.TCheckType.Online, out checkingResult);
            _licenseInfo.GetLicenseInfo(checkingResult);

            // Only a non-clean result leads to action here, through CheckLicenseError(true). A
            // clean result leaves the page as it is, with no refresh or navigation from this
            // method.
            if (!_licenseInfo.IsCheckActivationClean())
            {
                CheckLicenseError(true);
            }
        }
    }
}
