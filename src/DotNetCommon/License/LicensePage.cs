/*
 * Base view model for the license wizard pages. It mirrors a LicenseInfo into bindable properties
 * (header, paid flag, expiry date, serial, links) and exposes commands that ask the hosting
 * wizard, through the showWizardPageAction event, to move to another page. After an online
 * activation check reloads LicenseInfo, CheckLicenseError maps the engine's check result to the
 * next page, sometimes after a message box. The event is invoked without a null check, so the host
 * must subscribe before any command or navigation runs.
 */
using JalraLia.NET.Common.Utils;
using System.Windows;
using System;
using JalraLia.NET.Common.AdminRightsFeatures;
using JalraLia.NET.Common.Localization;
using DotNetCommon.Utils;
using JalraLia.NET.Common.Utils.Clases;
using System.Windows.Input;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using System.Windows.Media;
using DotNetCommon.View.SecondaryWindows;
using EngineLib;
using Microsoft.Win32;

namespace DotNetCommon.License
{
    internal class LicensePage : NotifyPropertyChangedObject
    {
        /// <summary>
        /// Shared with derived pages. It stays null if the constructor got null, and then any
        /// member that dereferences it without ?. throws.
        /// </summary>
        protected LicenseInfo _licenseInfo;

        #region header

        private string _header;

        #endregion

        #region IsPaidLicense

        private bool _isPaidLicense;

        #endregion

        /// <summary>
        /// RefreshLicenseInfo is virtual, so a derived override runs here before the derived
        /// constructor body. IsPaidLicense is then set from LicenseType, replacing what the refresh
        /// set: after construction an ltFree license reads false, while a later refresh through
        /// OnShowPage sets it true.
        /// </summary>
        public LicensePage(LicenseInfo licenseInfo)
        {
            if (licenseInfo != null)
            {
                _licenseInfo = licenseInfo;
                RefreshLicenseInfo();
                IsPaidLicense = _licenseInfo.LicenseType == EngineLib.TLicenseType.ltPaid;
            }
        }

        /// <summary>
        /// Sets Header and IsPaidLicense from LicenseType. ltPending and ltNotSelected leave both
        /// as they were, and the expiry fields are left to derived overrides.
        /// </summary>
        protected virtual void RefreshLicenseInfo()
        {
            if (_licenseInfo == null)
            {
                return;
            }

            switch (_licenseInfo.LicenseType)
            {
                case TLicenseType.ltPaid:
                    {
                        Header = DTLocalization.GetString(DTStringID.DSNetStr_Dialog_Welcome_Header_Registered);

                        IsPaidLicense = true;
                    }
                    break;
                // Free licenses count as paid here and get the registered header variant for an
                // offer that was not submitted.
                case TLicenseType.ltFree:
                    Header = DTLocalization.GetString(DTStringID.DSNetStr_Dialog_Welcome_Header_Registered_OfferNotSubmitted);
                    IsPaidLicense = true;
                    break;
                case TLicenseType.ltTrial:
                    IsPaidLicense = false;
                    Header = DTLocalization.GetString(DTStringID.DSNetStr_Dialog_Welcome_Header_NotRegistered);
                    break;
                case TLicenseType.ltPending:
                    break;
                case TLicenseType.ltNotSelected:
                    break;
            }
        }

        /// <summary>
        /// Runs when the page is shown, so changes made to LicenseInfo since construction reach the
        /// bindings.
        /// </summary>
        public virtual void OnShowPage()
        {
            RefreshLicenseInfo();
        }

        public string ContactSupportLink { get; } = "https://www.product-site.example/contacts/producttechnicalsupport";

        public string Header
        {
            get
            {
                return _header;
            }

            // Compares before assigning so bindings are notified only on a real change; the other
            // setters here follow the same pattern.
            set
            {
                if (value == _header)
                {
                    return;
                }
                _header = value;
                OnPropertyChanged(nameof(Header));
            }
        }

        public bool IsPaidLicense
        {
            get
            {
                return _isPaidLicense;
            }

            set
            {
                if (value == _isPaidLicense)
                {
                    return;
                }
                _isPaidLicense = value;
                OnPropertyChanged("IsPaidLicense");
            }
        }

        /// <summary>
        /// Recomputed on every read and never announced through change notification, so a binding
        /// sees a new value only when it reads again. Light scheme and high contrast use the L3
        /// accent brush, dark uses D3. A missing resource, or one that is not a SolidColorBrush,
        /// gives null.
        /// </summary>
        public SolidColorBrush OfferBackgroundBrush
        {
            get
            {
                var brushId = "White";

                var trueDefault = true;

                // The stored color scheme counts as light when it is "White", which is also the
                // default when nothing is stored.
                var isColorSchemeLight =
                    RegistryHelper.GetString("GuiNamespace",
                        "CurrentColorScheme", brushId) == "White";
                // On Windows 10 or later, unless the GetAccentColorFromOS setting is turned off
                // (it defaults to on), the OS app theme replaces the stored scheme.
                if (UACHelper.IsWindows10OrHigher() && Convert.ToBoolean(
                        RegistryHelper.GetBool("Config",
                            "GetAccentColorFromOS", trueDefault)))
                {
                    isColorSchemeLight = !IsSystemInDarkTheme;
                }

                SolidColorBrush backgroundBrush;
                if (SystemParameters.HighContrast)
                {
                    backgroundBrush =
                        Application.Current.TryFindResource("AccentColorBrushL3") as
                            SolidColorBrush;
                }
                else if (isColorSchemeLight)
                {
                    backgroundBrush =
                        Application.Current.TryFindResource("AccentColorBrushL3") as
                            SolidColorBrush;
                }
                else
                {
                    backgroundBrush = Application.Current.TryFindResource("AccentColorBrushD3") as
                        SolidColorBrush;
                }
                return backgroundBrush;
            }
        }

        /// <summary>
        /// Reads the per-user AppsUseLightTheme value, and any value other than "1" means dark.
        /// Registry.GetValue returns the default "1" (light) when the value is absent, but null
        /// when the key itself is missing, which here counts as dark. A registry exception gives
        /// false (light).
        /// </summary>
        private bool IsSystemInDarkTheme
        {
            get
            {

                try
                {
                    var themeModeColor = Registry.GetValue(
                        @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Themes\Personalize",
                        "AppsUseLightTheme", "1");
                    if (themeModeColor != null)
                    {
                        return themeModeColor.ToString() != "1";
                    }

                    return true;
                }
                catch (Exception)
                {

                }

                return false;
            }
        }

        /// <summary>
        /// Depends only on the link text, so text with an empty URL still counts as present.
        /// </summary>
        public bool IsAdditionalLinkExist
        {
            get
            {
                return !string.IsNullOrEmpty(_licenseInfo.AdditionalLinkText);
            }
        }

        public string AdditionalLinkUrl
        {
            get
            {
                return _licenseInfo.AdditionalLinkUrl;
            }
        }

        public string AdditionalLinkText
        {
            get
            {
                return _licenseInfo.AdditionalLinkText;
            }
        }

        private string _expiresDate;

        public string ExpiresDate
        {
            get
            {
                return _expiresDate;
            }
            set
            {
                if (value == _expiresDate)
                {
                    return;
                }
                _expiresDate = value;
                OnPropertyChanged("ExpiresDate");
            }
        }

        /// <summary>
        /// Constant for every instance and independent of LicenseInfo.
        /// </summary>
        public bool IsDTLite => true;

        public string Serial => _licenseInfo?.Serial;

        public string HardwareId => _licenseInfo?.HardwareId;

        public bool IsShowChangeButton => true;

        public bool IsSubscriptionProduct => false;


        public bool IsSubscriptionLicense => false;


        #region Commands

        #region new user

        private RelayCommand _newUserCommand;

        /// <summary>
        /// Each command is created on first read and cached, so a page keeps one instance per
        /// command.
        /// </summary>
        public ICommand NewUserCommand => _newUserCommand ?? (_newUserCommand = new RelayCommand(OnNewUserCommand));

        private void OnNewUserCommand()
        {
            showWizardPageAction.Invoke(LicenseWizardActions.RegisterSubscriptionEMail);
        }

        #endregion

        #region activate

        private RelayCommand _activateCommand;

        public ICommand ActivateCommand => _activateCommand ?? (_activateCommand = new RelayCommand(OnActivateCommand));

        private void OnActivateCommand()
        {
            showWizardPageAction.Invoke(LicenseWizardActions.EnterSerial);
        }
        #endregion

        #region Buy

        private RelayCommand _buyCommand;

        /// <summary>
        /// The wizard host subscribes to showWizardPageAction and switches pages according to the
        /// action it receives.
        /// </summary>
        public delegate void ShowWizardPageAction(LicenseWizardActions action);

        public event ShowWizardPageAction showWizardPageAction;

        public ICommand BuyCommand => _buyCommand ?? (_buyCommand = new RelayCommand(OnBuyAndActivateCommand));

        /// <summary>
        /// Opens the purchase page in the browser, then moves the wizard to serial entry so the
        /// bought serial can be typed in.
        /// </summary>
        private void OnBuyAndActivateCommand()
        {
            OnBuyCommand();
            showWizardPageAction.Invoke(LicenseWizardActions.EnterSerial);
        }

        /// <summary>
        /// Empty hook that derived pages can override to react when the wizard closes.
        /// </summary>
        public virtual void OnClosed()
        {

        }

        /// <summary>
        /// Virtual so derived pages can point the buy commands at another address; BuyUrl calls it
        /// on every read.
        /// </summary>
        public virtual string GetBuyUrl()
        {
            return "https://www.product-site.example/cart/buy_check?abbr=dtLite&for_personal_use=true";
        }

        public string BuyUrl => GetBuyUrl();

        /// <summary>
        /// The engine's link to the new version, for the update page.
        /// </summary>
        public string UpdateUrl => _licenseInfo?.UpdateUrl;

        #endregion

        #region BuyNow

        private RelayCommand _buyNowCommand;

        /// <summary>
        /// Opens the buy page but, unlike BuyCommand, leaves the wizard on the current page.
        /// </summary>
        public ICommand BuyNowCommand => _buyNowCommand ?? (_buyNowCommand = new RelayCommand(OnBuyCommand));

        private void OnBuyCommand()
        {
            DSUtils.GoUrl(BuyUrl);
        }

        #endregion

        #region Close

        private RelayCommand _closeCommand;

        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new RelayCommand(OnCloseCommand));

        /// <summary>
        /// Virtual so a page can change what closing does.
        /// </summary>
        protected virtual void OnCloseCommand()
        {
            showWizardPageAction.Invoke(LicenseWizardActions.Close);
        }


        #endregion

        #region Back

        private RelayCommand _backCommand;

        public ICommand BackCommand => _backCommand ?? (_backCommand = new RelayCommand(OnBackCommand));

        private void OnBackCommand()
        {
            showWizardPageAction.Invoke(LicenseWizardActions.Back);
        }


        #endregion
        private RelayCommand _checkActivationCommand;

        public ICommand CheckActivationCommand => _checkActivationCommand ?? (_checkActivationCommand = new RelayCommand(OnCheckActivationCommand));

        /// <summary>
        /// Asks the engine for an online activation check and loads the result into the shared
        /// LicenseInfo before deciding. A clean check refreshes the bindings, then shows the offer
        /// page if the engine sent offer HTML and otherwise closes the wizard; anything else goes
        /// to CheckLicenseError.
        /// </summary>
        private void OnCheckActivationCommand()
        {
            EngineHelper.DaemonEngine.CheckActivation(TCheckType.Online, out var tResultInfo);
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
                    OnShowWizardPageAction(LicenseWizardActions.Close);
                }
                return;
            }

            CheckLicenseError(true);
        }

        /// <summary>
        /// Public entry point that lets derived pages raise the navigation event.
        /// </summary>
        public void OnShowWizardPageAction(LicenseWizardActions wizardActions)
        {
            showWizardPageAction.Invoke(wizardActions);
        }

        /// <summary>
        /// Maps CheckLicenseResult to a wizard page and returns true when it navigated, false when
        /// it only showed a message or had nothing to do. The order of checks matters: specific
        /// account errors come first, then any offer HTML wins over the remaining results. For
        /// example, lcrTrialExpired with PaidMajorVersion 11, no offer HTML and IsTryUpdateVersion
        /// false skips the first check and reaches LicenseTrialExpired, returning true.
        /// </summary>
        public bool CheckLicenseError(bool fromWizard = true)
        {
            // A trial expiry with a paid major version of 12 or more goes straight to serial
            // entry, ahead of any offer.
            if (_licenseInfo.CheckLicenseResult == EngineLib.TLicenseCheckingResult.lcrTrialExpired && _licenseInfo.PaidMajorVersion >= 12)
            {
                OnShowWizardPageAction(LicenseWizardActions.EnterSerial);
                return true;
            }

            if (_licenseInfo.CheckLicenseResult == EngineLib.TLicenseCheckingResult.lcrSubscriptionAuthError)
            {
                if (!string.IsNullOrEmpty(_licenseInfo.Message))
                {
                    DTMessageBox.Show(_licenseInfo.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                }

                // fromWizard chooses between confirming the subscription user (outside the wizard)
                // and serial entry (inside it).
                if (!fromWizard)
                {
                    OnShowWizardPageAction(LicenseWizardActions.ConfirmSubscriptionUser);
                }
                else
                {
                    OnShowWizardPageAction(LicenseWizardActions.EnterSerial);
                }

                return true;
            }
            else if (_licenseInfo.CheckLicenseResult == EngineLib.TLicenseCheckingResult.lcrSubscriptionDifferentOwner||
                     _licenseInfo.CheckLicenseResult == EngineLib.TLicenseCheckingResult.lcrPasswordChanged)
            {
                DTMessageBox.Show(_licenseInfo.Message, DTLocalization.GetString(DTStringID.DSNetStr_MsgC_Attention), MessageBoxButton.OK, MessageBoxImage.Error);
                OnShowWizardPageAction(LicenseWizardActions.EnterSerial);
                return true;
            }
            else if(_licenseInfo.CheckLicenseResult == EngineLib.TLicenseCheckingResult.lcrNeedLogin)
            {
                OnShowWizardPageAction(LicenseWizardActions.EnterSerial);
                return true;
            }
            else if (_licenseInfo.CheckLicenseResult == EngineLib.TLicenseCheckingResult.lcrEmailNotConfirmed)
            {
                // Navigates only when the box returns OK; any other result returns false and stays
                // on the current page.
                if (DTMessageBox.Show(DTLocalization.GetString(DTStringID.DSNetStr_Dialog_License_Subscription_EmailNotConfirmed), MessageBoxButton.OK, MessageBoxImage.Error, DTLocalization.GetString(DTStringID.DSNetStr_Dialog_License_Subscription_EmailNotConfirmed_Title)) == MessageBoxResult.OK)
                {
                    OnShowWizardPageAction(LicenseWizardActions.ConfirmSubscriptionUser);
                    return true;
                }
                return false;
            }
            else if (_licenseInfo.CheckLicenseResult == EngineLib.TLicenseCheckingResult.lcrInvalidLicense)
            {
                // With a message, the error is shown, the engine's stored offer HTML is cleared
                // and the method returns false. Without a message, the case falls through to the
                // offer check and then to serial entry in the final branch.
                if (!string.IsNullOrEmpty(_licenseInfo.Message))
                {
                    DTMessageBox.Show(_licenseInfo.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                    EngineHelper.DaemonEngine.ClearHTMLOffer();
                    return false;
                }
            }

            // From here on, pending offer HTML takes precedence over every result checked below.
            if (!string.IsNullOrEmpty(_licenseInfo.OfferHtml))
            {
                OnShowWizardPageAction(LicenseWizardActions.LicenseErrorWithOffer);
                return true;
            }
            else if (_licenseInfo.CheckLicenseResult == EngineLib.TLicenseCheckingResult.lcrRequestEmail)
            {
                OnShowWizardPageAction(LicenseWizardActions.EnterEMail);
                return true;
            }
            else if (_licenseInfo.CheckLicenseResult == EngineLib.TLicenseCheckingResult.lcrNotActivated)
            {
                OnShowWizardPageAction(LicenseWizardActions.WelcomeNotActivatedPage);
                return true;
            }
            else if (_licenseInfo.CheckLicenseResult == EngineLib.TLicenseCheckingResult.lcrTrialExpired)
            {
                if (_licenseInfo.IsTryUpdateVersion)
                {
                    OnShowWizardPageAction(LicenseWizardActions.LicenseTryExpired);
                }
                else
                {
                    OnShowWizardPageAction(LicenseWizardActions.LicenseTrialExpired);
                }
                return true;
            }
            else if (_licenseInfo.CheckLicenseResult == EngineLib.TLicenseCheckingResult.lcrTrialWarning)
            {
                OnShowWizardPageAction(LicenseWizardActions.WelcomeTrialPage);
                return true;
            }
            else if (_licenseInfo.CheckLicenseResult == EngineLib.TLicenseCheckingResult.lcrUncheckedWarning)
            {
                OnShowWizardPageAction(LicenseWizardActions.LicensePaidUnchecked);
                return true;
            }
            else if (_licenseInfo.CheckLicenseResult == EngineLib.TLicenseCheckingResult.lcrUncheckedTimeout)
            {
                OnShowWizardPageAction(LicenseWizardActions.WelcomeNotActivatedPage);
                return true;
            }
            else if (_licenseInfo.CheckLicenseResult == EngineLib.TLicenseCheckingResult.lcrConnectionError || _licenseInfo.CheckLicenseResult == EngineLib.TLicenseCheckingResult.lcrDTNetConnectionError)
            {
                // Outside the wizard, a LicenseType equal to zero goes to the not-activated
                // welcome page. Otherwise the user may open the connection settings, and either
                // way the method returns false.
                if (_licenseInfo.LicenseType == 0 && !fromWizard)
                {
                    OnShowWizardPageAction(LicenseWizardActions.WelcomeNotActivatedPage);
                    return true;
                }
                else
                {
                    if (DTMessageBox.Show(DTLocalization.GetString(DTStringID.DSNetStr_MsgC_UnavailableServer), MessageBoxButton.OKCancel, MessageBoxImage.Error, DTLocalization.GetString(DTStringID.DSNetStr_MsgATitle_SetupConnection)) == MessageBoxResult.OK)
                    {
                        new ConnectionSettingsDialog().ShowDialog();
                    }
                }
            }
            else
            {
                // Any other result shows the engine message if there is one; only an invalid
                // license or an existing user then leads to serial entry.
                if (!string.IsNullOrEmpty(_licenseInfo.Message))
                {
                    DTMessageBox.Show(_licenseInfo.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                }

                if (_licenseInfo.CheckLicenseResult == TLicenseCheckingResult.lcrInvalidLicense ||
                     _licenseInfo.CheckLicenseResult == TLicenseCheckingResult.lcrUserAlreadyExists)
                {
                    OnShowWizardPageAction(LicenseWizardActions.EnterSerial);
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
