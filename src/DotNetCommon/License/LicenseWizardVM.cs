using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DotNetCommon.Utils;
using EngineLib;
using JalraLia.NET.Common.Utils.Clases;

namespace DotNetCommon.License
{
    /// <summary>
    /// View model of the licence wizard window. It builds the page for each wizard step, holds it
    /// as CurrentPage, and follows the steps the pages raise through showWizardPageAction.
    /// </summary>
    internal class LicenseWizardVM : NotifyPropertyChangedObject
    {
        private readonly LicenseInfo _licenseInfo;

        private object _currentPage;

        /// <summary>
        /// Pages shown before the current one, for the Back step.
        /// </summary>
        private readonly Stack<object> _previousPages = new Stack<object>();

        /// <summary>
        /// Set once the window has closed. Steps the pages raise after that, from OnClosed, change
        /// no page.
        /// </summary>
        private bool _isClosed;

        /// <summary>
        /// Raised when a page asks the wizard to close; the window closes itself on it.
        /// </summary>
        public event Action OnClose;

        /// <summary>
        /// With offer only, the wizard shows nothing but the offer, and any step closes it.
        /// </summary>
        public bool OfferOnly { get; set; }

        public LicenseWizardVM(ref TCheckingResultInfo checkingResultInfo)
        {
            _licenseInfo = new LicenseInfo();
            _licenseInfo.GetLicenseInfo(checkingResultInfo);
        }

        public LicenseWizardVM(ref THTMLOffer offer)
        {
            ShowPage(new OfferPageVM(ref offer), null);
        }

        /// <summary>
        /// The view of the current page with the page view model as its DataContext, or the page
        /// view model itself when the page has no view of its own.
        /// </summary>
        public object CurrentPage
        {
            get
            {
                return _currentPage;
            }
            private set
            {
                if (_currentPage == value)
                {
                    return;
                }
                _currentPage = value;
                OnPropertyChanged("CurrentPage");
            }
        }

        /// <summary>
        /// Routes the checking result given to the constructor to its wizard step. Returns true
        /// when a page was chosen, so the window must be shown; false when the result needed only a
        /// message or nothing at all.
        /// </summary>
        public bool ProcessLicenseError()
        {
            var page = new LicensePage(_licenseInfo);
            page.showWizardPageAction += ShowWizardPageAction;
            return page.CheckLicenseError(false);
        }

        /// <summary>
        /// Opens on the welcome page that fits the licence type.
        /// </summary>
        public void ShowWelcomePage()
        {
            switch (_licenseInfo.LicenseType)
            {
                case TLicenseType.ltTrial:
                    ShowWizardPageAction(LicenseWizardActions.WelcomeTrialPage);
                    break;
                case TLicenseType.ltNotSelected:
                    ShowWizardPageAction(LicenseWizardActions.WelcomeNotActivatedPage);
                    break;
                default:
                    ShowWizardPageAction(LicenseWizardActions.Info);
                    break;
            }
        }

        public void ShowWizardPageAction(LicenseWizardActions action)
        {
            if (_isClosed)
            {
                return;
            }

            if (OfferOnly || action == LicenseWizardActions.Close)
            {
                OnClose?.Invoke();
                return;
            }

            if (action == LicenseWizardActions.Back)
            {
                // Back from the first page leaves the wizard.
                if (_previousPages.Count == 0)
                {
                    OnClose?.Invoke();
                    return;
                }
                CurrentPage = _previousPages.Pop();
                CurrentPageVM?.OnShowPage();
                return;
            }

            if (_currentPage != null)
            {
                _previousPages.Push(_currentPage);
            }
            ShowPage(CreatePage(action), action);
        }

        /// <summary>
        /// Lets the current page finish its work once the window has closed.
        /// </summary>
        public void OnClosed()
        {
            _isClosed = true;
            CurrentPageVM?.OnClosed();
        }

        /// <summary>
        /// True when the application must stop: the licence state the engine keeps, read after
        /// the wizard and whatever was activated in it, does not pass.
        /// </summary>
        public bool IsTerminate()
        {
            EngineHelper.DaemonEngine.CheckActivation(TCheckType.Offline, out TCheckingResultInfo resultInfo);
            return resultInfo.IsSuccessResult == 0;
        }

        private LicensePage CurrentPageVM
        {
            get
            {
                return _currentPage as LicensePage ?? (_currentPage as FrameworkElement)?.DataContext as LicensePage;
            }
        }

        private void ShowPage(LicensePage page, LicenseWizardActions? action)
        {
            page.showWizardPageAction += ShowWizardPageAction;
            UserControl view = CreateView(page, action);
            if (view != null)
            {
                view.DataContext = page;
            }
            page.OnShowPage();
            CurrentPage = (object)view ?? page;
        }

        private LicensePage CreatePage(LicenseWizardActions action)
        {
            switch (action)
            {
                case LicenseWizardActions.Info:
                    return new LicenseInfoPageVM(_licenseInfo);
                case LicenseWizardActions.LicensePaidUnchecked:
                    return new LicensePaidUncheckedPageVM(_licenseInfo);
                case LicenseWizardActions.LicenseTrialUnchecked:
                    return new LicenseTrialUncheckedPageVM(_licenseInfo);
                case LicenseWizardActions.LicenseErrorWithOffer:
                    return new OfferPageVM(_licenseInfo);
                case LicenseWizardActions.LicenseTrialWarning:
                case LicenseWizardActions.LicenseTryExpired:
                case LicenseWizardActions.WelcomeTrialPage:
                    return new LicenseWelcomeTrialPageVM(_licenseInfo);
                case LicenseWizardActions.LicenseTrialExpired:
                    return new LicenseTrialExpiredPageVM(_licenseInfo);
                case LicenseWizardActions.LicenseSubscriptionExpired:
                    return new LicenseSubscriptionExpiredPageVM(_licenseInfo);
                case LicenseWizardActions.WelcomeNotActivatedPage:
                    return new LicenseWelcomeNotActivatedPageVM(_licenseInfo);
                case LicenseWizardActions.WelcomeNotActivatedNoInet:
                    return new LicenseWelcomeNotActivatedPageNoInetVM(_licenseInfo);
                case LicenseWizardActions.EnterSerial:
                case LicenseWizardActions.EnterEMail:
                    return new LicenseEnterEMailPageVM(_licenseInfo);
                case LicenseWizardActions.RegisterSubscriptionEMail:
                    return new LicenseRegisterSubscriptionEMailPageVM(_licenseInfo);
                case LicenseWizardActions.Finish:
                    return new LicenseFinishPageVM(_licenseInfo);
                case LicenseWizardActions.NewUserOrSubscription:
                    return new LicenseNewUserOrSubscriptionVM(_licenseInfo);
                case LicenseWizardActions.ConfirmSubscriptionUser:
                    return new LicenseConfirmSubscriptionUserPageVM(_licenseInfo);
                default:
                    // UpdateAvailable: the page shows only the shared licence state.
                    return new LicensePage(_licenseInfo);
            }
        }

        /// <summary>
        /// Pairs a page view model with its view, or null when it has none. The trial steps share
        /// one view model, so for them the view follows the step asked for.
        /// </summary>
        private UserControl CreateView(LicensePage page, LicenseWizardActions? action)
        {
            switch (action)
            {
                case LicenseWizardActions.LicenseTrialWarning:
                    return new LicenseTrialWarningPage();
                case LicenseWizardActions.LicenseTryExpired:
                    return new LicenseTryTrialExpiredPage();
                case LicenseWizardActions.UpdateAvailable:
                    return new UpdateAvailablePage();
            }

            if (page is LicenseWelcomeTrialPageVM)
                return new LicenseWelcomeTrialPage();
            if (page is LicenseTrialExpiredPageVM)
                return new LicenseTrialExpiredPage();
            if (page is LicenseTrialUncheckedPageVM)
                return new LicenseTrialUncheckedPage();
            if (page is LicenseSubscriptionExpiredPageVM)
                return new LicenseSubscriptionExpiredPage();
            if (page is LicenseWelcomeNotActivatedPageVM)
                return new LicenseWelcomeNotActivatedPage();
            if (page is LicenseWelcomeNotActivatedPageNoInetVM)
                return new LicenseWelcomeNotActivatedNoInetPage();
            if (page is LicenseInfoPageVM)
                return new LicenseInfoPage();
            if (page is LicenseEnterEMailPageVM)
                return new LicenseEnterEMailPage();
            if (page is OfferPageVM)
                return new OfferPage();
            if (page is LicenseFinishPageVM)
                return new LicenseFinishPage();
            if (page is LicensePaidUncheckedPageVM)
                return new LicensePaidUncheckedPage();
            if (page is LicenseRegisterSubscriptionEMailPageVM)
                return new LicenseRegisterSubscriptionEMailPage();
            if (page is LicenseNewUserOrSubscriptionVM)
                return new LicenseNewUserOrSubscriptionPage();
            if (page is LicenseConfirmSubscriptionUserPageVM)
                return new LicenseConfirmSubscriptionUserPage();
            return null;
        }
    }
}
