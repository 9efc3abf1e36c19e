/*
 * Backs the wizard page where a user enters a paid serial number and an e-mail address to activate
 * a license. The constructor fills in the serial from the shared license info, using the existing
 * paid serial instead when the current license is a trial, and reads the OEM flag from the engine
 * once. ActivateLicenseCommand is enabled only while the serial is 32 hex characters and the
 * e-mail is not blank. Running the command checks the e-mail and its confirmation, asks the engine
 * for a paid activation and reloads the shared license info from the result. Depending on that
 * result it moves the wizard on, shows a message, or passes the case to CheckLicenseError(true) in
 * the base page.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace DotNetCommon.License
{
    class LicenseEnterEMailPageVM : LicensePage
    {
        /// <summary>
        /// Backing fields for the three bound text boxes; each starts null until the constructor or
        /// the view sets it.
        /// </summary>
        private string _serial, _email, _confirmEmail;
        public bool IsOEMLicense { get { return _isOEMLicense; } }
        bool _isOEMLicense;
        public LicenseEnterEMailPageVM(LicenseInfo licenseInfo) : base(licenseInfo) {
            SerialNumber = licenseInfo.Serial;
            // The OEM flag is read once here and IsOEMLicense has no setter, so the value stays as
            // read for the page's lifetime; Convert.ToBoolean turns any nonzero engine value into
            // true.
            EngineLib.TInstanceInfo InstanceInfo = Utils.EngineHelper.DaemonEngine.GetInstanceInfo();
            _isOEMLicense = Convert.ToBoolean(InstanceInfo.OEMLicense);

            // For a trial license the serial is replaced by the existing paid serial, which may be
            // null or empty; the setter then raises its change notifications.
            if (_licenseInfo.LicenseType == EngineLib.TLicenseType.ltTrial)
            {
                SerialNumber = licenseInfo.ExistingPaidSerial;
            }
        }

        JalraLia.NET.Common.Utils.Clases.RelayCommand _activateLicenseCommand;
        public ICommand ActivateLicenseCommand
        {
            get
            {
                // Created on first access and reused; ActivateLicenseCanExecute decides whether
                // the bound button is enabled.
                if (_activateLicenseCommand == null)
                    _activateLicenseCommand = new JalraLia.NET.Common.Utils.Clases.RelayCommand(OnActivateLicenseCommand, ActivateLicenseCanExecute);
                return _activateLicenseCommand;
            }
        }

        /// <summary>
        /// Accepts only hex digits in either case; a dash and every other character are rejected.
        /// For example 'f' passes, while 'G' and '-' both fail.
        /// </summary>
        public bool IsAllowedCharForSerialNumber(char c)
        {
            if ((c >= '0' && c <= '9') ||
                (c >= 'A' && c <= 'F') ||
                (c >= 'a' && c <= 'f'))
                return true;
            if (c == '-')
                return false;
            return false;
        }

        private bool ActivateLicenseCanExecute()
        {
            // Count() counts characters, so the serial must be exactly 32 hex characters with no
            // dashes. Unlike the activation call, this check does not trim, so a valid serial with
            // a trailing space gives 33 and fails.
            bool serialNumberIsOk =
                SerialNumber != null &&
                SerialNumber.Count() == 32 &&
                SerialNumber.All(IsAllowedCharForSerialNumber);
            if (!serialNumberIsOk)
                return false;
            // Only non-blankness is required here; the e-mail format is checked when the command
            // runs.
            if (string.IsNullOrWhiteSpace(EMail?.Trim()))
                return false;
            return true;
        }

        private void OnActivateLicenseCommand()
        {
            // The trimmed e-mail must pass CheckEmail. On failure a localized error box is shown
            // and no activation is attempted.
            if (!JalraLia.NET.Common.Utils.DSUtils.CheckEmail(this.EMail?.Trim()))
            {
                JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox.DTMessageBox.Show(JalraLia.NET.Common.Localization.DTLocalization.GetString(4471), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, (string)null, false, System.Windows.MessageBoxResult.None);
                return;
            }

            if (this.ConfirmEMail?.Trim() != this.EMail?.Trim())
            {
                JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox.DTMessageBox.Show(JalraLia.NET.Common.Localization.DTLocalization.GetString(4475), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, (string)null, false, System.Windows.MessageBoxResult.None);
                return;
            }

            EngineLib.TCheckingResultInfo emailCheckingResult;
            // Always requests a paid license with the trimmed serial and e-mail; the out result is
            // loaded into the shared LicenseInfo, whose fields decide the branches below.
            Utils.EngineHelper.DaemonEngine.ActivateLicense(EngineLib.TLicenseType.ltPaid, this.SerialNumber?.Trim(), this.EMail?.Trim(), out emailCheckingResult);
            _licenseInfo.GetLicenseInfo(emailCheckingResult);

            if (_licenseInfo.IsCheckActivationClean())
            {
                // On a clean result a message registered under a fixed name is posted, so any
                // window that registered the same name can recognise it. The page is then
                // refreshed and shows the offer page if offer HTML exists, otherwise it closes.
                uint msg = BaseApp.RegisterWindowMessage("{0096367B-A96C-4803-91A0-733D59AB6220}");
                BaseApp.PostMessage(new IntPtr(0xFFFF), msg, 0, 0);

                RefreshLicenseInfo();

                if (!string.IsNullOrEmpty(this._licenseInfo.OfferHtml))
                {
                    OnShowWizardPageAction(LicenseWizardActions.LicenseErrorWithOffer);
                }
                else
                {
                    OnShowWizardPageAction(LicenseWizardActions.Close);
                }
            }
            else if (_licenseInfo.CheckLicenseResult == EngineLib.TLicenseCheckingResult.lcrInvalidLicense && !string.IsNullOrEmpty(_licenseInfo.Message))
            {
                // The server's own message is shown as is and the page stays open for another
                // attempt.
                JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox.DTMessageBox.Show(_licenseInfo.Message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, (string)null, false, System.Windows.MessageBoxResult.None);
            }
            else if (_licenseInfo.CheckLicenseResult == EngineLib.TLicenseCheckingResult.lcrEmailNotConfirmed && !string.IsNullOrEmpty(_licenseInfo.Message))
            {
                // OK/Cancel box with the server message and a localized caption for the second
                // button. OK leaves the page open so the user can confirm the e-mail and retry.
                System.Windows.MessageBoxResult result = 
                    JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox.DTMessageBox.Show(System.Windows.Application.Current.MainWindow,
                    _licenseInfo.Message, "DAEMON Tools Lite", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Asterisk, "OK", false, 0, System.Windows.MessageBoxResult.OK,
                    JalraLia.NET.Common.Localization.DTLocalization.GetString(6653));

                if (result == System.Windows.MessageBoxResult.Cancel)
                {
                    // On Cancel a free license is activated with empty serial and e-mail, the
                    // license info is reloaded, and the wizard closes whatever that result is.
                    Utils.EngineHelper.DaemonEngine.ActivateLicense(EngineLib.TLicenseType.ltFree, "", "", out emailCheckingResult);
                    _licenseInfo.GetLicenseInfo(emailCheckingResult);
                    if (emailCheckingResult.Result == EngineLib.TLicenseCheckingResult.lcrConnectionError)
                        emailCheckingResult.Result = EngineLib.TLicenseCheckingResult.lcrSuccess;

                    OnShowWizardPageAction(LicenseWizardActions.Close);
                }
            }
            else
            {
                // Covers every other result, including an invalid license or an unconfirmed e-mail
                // that arrives without a message.
                CheckLicenseError(true);
            }
        }

        protected override void RefreshLicenseInfo()
        {
            // The base refresh runs first, so the Header set next replaces any value it leaves.
            base.RefreshLicenseInfo();
            
            Header = JalraLia.NET.Common.Localization.DTLocalization.GetString(4458);
        }

        public string SerialNumber 
        {
            get { return _serial; }
            set 
            { 
                // An equal value returns early, so rebinding the same text raises no
                // notifications.
                if (value == _serial)
                    return;
                _serial = value;
                OnPropertyChanged("SerialNumber"); 
                // A real change raises notifications for two property names: SerialNumber and
                // CheckSerialNumber.
                OnPropertyChanged("CheckSerialNumber"); 
            }
        }

        public string EMail
        {
            get { return _email; }
            set
            {
                // Same early-return pattern as SerialNumber; only EMail is notified.
                if (value == _email)
                    return;
                _email = value;
                OnPropertyChanged("EMail");
            }
        }

        public string ConfirmEMail
        {
            get { return _confirmEmail; }
            set
            {
                // Same early-return pattern; the value is compared with EMail only when the
                // command runs.
                if (value == _confirmEmail)
                    return;
                _confirmEmail = value;
                OnPropertyChanged("ConfirmEMail");
            }
        }

        public string ConfirmStr
        {
            // Localized label with a colon appended.
            get { return JalraLia.NET.Common.Localization.DTLocalization.GetString(9018) + ":"; }
        }

        public string Description
        {
            // The product name is inserted into the localized template's {0} placeholder.
            get { return string.Format(JalraLia.NET.Common.Localization.DTLocalization.GetString(4520), "DAEMON Tools Lite"); }
        }
    }
}
