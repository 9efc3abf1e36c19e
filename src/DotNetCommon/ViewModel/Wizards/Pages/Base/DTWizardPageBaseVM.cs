/*
 * Provides the shared view model for a wizard page. It holds the Next, Previous and main-window
 * button states and texts, the page's error display, and the choice of default values from a
 * profile, saved field states or initial values. The owning wizard drives it through OnShowPage,
 * OnHidePage, OnReopen and the Move*CommandExecute methods, and it reads the wizard's page list to
 * place itself. A page can link a second view model. Validation, default loading, profile I/O and
 * show events are forwarded to that linked model, and its NextIsEnabled changes come back through
 * LinkedViewModelAction so the parent re-raises its own. A static map keyed by page type records
 * which page types have saved field states, and it is shared by every instance for the life of the
 * process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.ViewModel.BindableBase;
using DotNetCommon.ViewModel.Wizards.Base;
using MessageBox = System.Windows.MessageBox;

namespace DotNetCommon.ViewModel.Wizards.Pages.Base
{
    public class DTWizardPageBaseVM : ZBindableBaseNotifyDataErrorInfo
    {
        /// <summary>
        /// Byte sizes for media and limits, counted with 1,048,576 bytes per MB: 700 × 1,048,576 =
        /// 734,003,200 here, and 100 × 1,048,576 = 104,857,600 for the 100 MB limit below.
        /// </summary>
        public const long CD_700_MB_IN_BYTES = 734003200;
        public const long DVD_4448_MB_IN_BYTES = 4699123712;
        public const long DVD_DL_8140_MB_IN_BYTES = 8546742272;
        public const long BD_25000_MB_IN_BYTES = 25025314816;
        public const long BD_DL_50000_MB_IN_BYTES = 50050629632;
        public const long LIMIT_100_MB_IN_BYTES = 104857600;
        /// <summary>
        /// 1024 × 1024 × 1024 bytes.
        /// </summary>
        public const long LIMIT_1_GB_IN_BYTES = 1073741824;
        public const long CUSTOM_IN_BYTES = 999999999999999L;
        /// <summary>
        /// OnShowPage checks this flag, reloads defaults for this page and its linked model, and
        /// then clears it.
        /// </summary>
        public bool ShouldResetToDefaults;
        protected Localizable pageName;
        /// <summary>
        /// Dispatcher of the thread that constructed the page, captured in the constructor.
        /// </summary>
        protected Dispatcher CurrDispatcher;
        protected Localizable _nextButtonText;
        protected Localizable _previousButtonText;
        protected Localizable _mainWindowButtonText;
        protected Localizable _reopenWizardButtonText;
        protected Localizable _savePreferencesButtonText;
        /// <summary>
        /// The linked page's view model. The setter wires up or tears down the back-references on
        /// it.
        /// </summary>
        private DTWizardPageBaseVM _linkedViewModelVM;

        public DTWizardPageBaseVM LinkedViewModelVM
        {
            get => _linkedViewModelVM;
            set
            {
                // Assigning the same instance, or null when nothing is linked, does nothing, so
                // the null branch below always has a model to detach.
                if (_linkedViewModelVM == value) return;

                if (value == null)
                {
                    // Clears the child's back-reference and callback before dropping it, so the
                    // detached model stops notifying this page.
                    _linkedViewModelVM.LinkedParentVM = null;
                    _linkedViewModelVM.LinkedViewModelAction = null;
                    _linkedViewModelVM = null;
                }
                else
                {
                    _linkedViewModelVM = value;
                    // The child gets a back-reference and a callback. Its NextIsEnabled changes
                    // then re-raise this page's NextIsEnabled, which in turn reaches this page's
                    // own parent if it has one.
                    _linkedViewModelVM.LinkedParentVM = this;
                    _linkedViewModelVM.LinkedViewModelAction = (() =>
                        // muss dies weiterleiten, falls die lezte Ebene im LinkedViewModelVM geändert wird
                        OnPropertyChanged(nameof(NextIsEnabled)));
                }

                OnPropertyChanged(nameof(LinkedViewModelVM));
            }
        }

        public DTWizardBase Wizard
        {
            get => _wizard;
        }

        /// <summary>
        /// When false, OnShowPage skips the page and moves on in the direction the user was
        /// navigating.
        /// </summary>
        public bool IsShouldBeShown = true;

        private DTWizardBase _wizard;
        private bool _isCurrentPage;
        private bool _nextIsEnabled;
        private bool _previousIsEnabled;
        private bool _firstStepIsEnabled;
        private bool _closeEnabled;
        private bool _setDefaultValuesPending;
        public System.Action LinkedViewModelAction;
        public DTWizardPageBaseVM LinkedParentVM;

        /// <summary>
        /// Keyed by the page's runtime type name, so all instances of one page type share one
        /// entry. Nothing in this class sets an entry back to false.
        /// </summary>
        protected static Dictionary<string, bool> _useSavedValues = new Dictionary<string, bool>();
        private Localizable _errorText;
        private Localizable _errorDescription;

        public DTWizardPageBaseVM(DTWizardBase wizard)
        {
            // Next, first-step and close start enabled, while the page is not yet current.
            CurrDispatcher = Dispatcher.CurrentDispatcher;
            _wizard = wizard;
            _isCurrentPage = false;
            _nextIsEnabled = true;
            _firstStepIsEnabled = true;
            _closeEnabled = true;
            // Creates the Localizable objects and their change handlers before any property getter
            // can read them.
            InitLocalizablePageProperties();
            InitLocalizableErrorProperties();
        }

        public void SetWizard(DTWizardBase wizard)
        {
            _wizard = wizard;
        }

        public Localizable PageName
        {
            get => pageName;
        }

        public override string ToString()
        {
            // Uses the page name's own text, so a page shows up by its localized name wherever it
            // is turned into a string.
            return PageName.ToString();
        }

        public bool IsCurrentPage
        {
            get => _isCurrentPage;
            set
            {
                if (value == _isCurrentPage) return;
                _isCurrentPage = value;
                OnPropertyChanged();
            }
        }

        public virtual bool CanClose(bool silent)
        {
            return true;
        }

        // resetErrorState Wird verwendet um beim Ausloesen von Validationen durch zb. Focus Out den Error Text zu loeschen im WizPageExp
        // notifyLinkedModel Wird verwendet um LinkedViewModelAction auszuloesen und damit andere Models sich neu bewerten lassen
        // das sollte aber nur zum Schluss und nicht als ReValidation geschehen
        public virtual bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            // LinkedViewModelVM wenn dieses nicht valid ist
            if (LinkedViewModelVM != null && !LinkedViewModelVM.CanMoveToNextPage(true, false))
            {
                // Copies the child's error image, description and text onto this page so the error
                // appears where this page shows its errors.
                ErrorMessageImage = LinkedViewModelVM.ErrorMessageImage;
                ErrorDescription.TranslationId = LinkedViewModelVM.ErrorDescription.TranslationId;
                ErrorText.TranslationId = LinkedViewModelVM.ErrorText.TranslationId;
                ErrorText.Value = LinkedViewModelVM.ErrorText.Value;
                ErrorText.FormatString = LinkedViewModelVM.ErrorText.FormatString;
                return false;
            }


            if (HasErrors)
            {
                ErrorMessageImage = MessageBoxImage.Exclamation;
                // A single message for a single property is shown as-is. For example, two
                // properties with errors give TranslationId 9352 with FormatString "2". The count
                // is of entries in Errors, not of individual messages.
                if (Errors.Count == 1 && Errors.Values.First().Count == 1)
                {
                    // TranslationId -1 is non-zero, so the error text and icon stay visible while
                    // the literal message sits in Value.
                    ErrorText.TranslationId = -1;
                    ErrorText.Value = Errors.Values.First().First();
                }
                else
                {
                    ErrorText.TranslationId = 9352; //There are %li errors.
                    ErrorText.FormatString = Errors.Count.ToString();
                }

                return false;
            }
            
            // Only runs once validation has passed, so the parent re-evaluates only on success.
            if (LinkedViewModelAction != null && notifyLinkedModel)
                LinkedViewModelAction();
            // TranslationId 0 is the "no error" state. The visibility properties below hide the
            // error text and icon for it.
            if (resetErrorState)
                ErrorText.TranslationId = 0;
            
            return true;
        }

        /// <summary>
        /// Every NextIsEnabled notification, including the one from RefreshNextIsEnabled, also runs
        /// the parent's callback.
        /// </summary>
        public override void OnPropertyChanged(string propertyName = null)
        {
            // wenn eine Property auf der Seite geändert wird muss die LinkedViewModelAction ausgelößt werden
            if (LinkedViewModelAction != null && propertyName == nameof(NextIsEnabled))
                LinkedViewModelAction();
            base.OnPropertyChanged(propertyName);
        }

        public virtual bool CanMoveToPreviousPage()
        {
            return true;
        }

        public virtual bool MoveNextPageCommandExecute()
        {
            // With a linked model, the whole decision is handed to it, and this page's own
            // validation is not run here.
            if (LinkedViewModelVM != null) return LinkedViewModelVM.MoveNextPageCommandExecute();
            ValidateAllProperties();
            // moving to the next page is allowed if all fields are valid.
            return CanMoveToNextPage();
        }

        public virtual bool MovePrevPageCommandExecute()
        {
            return true;
        }

        /// <summary>
        /// Called by the wizard when the page becomes visible.
        /// </summary>
        public virtual void OnShowPage()
        {
            if (!IsShouldBeShown)
            {
                // A hidden page passes straight through, forward or backward, depending on
                // BaseApp.NextPressed.
                if (BaseApp.NextPressed)
                {
                    Wizard.MoveToNextPage(true);
                }
                else
                {
                    Wizard.MoveToPreviousPage(true);
                }

                return;
            }

            SetNextButtonText();
            SetPreviousButtonText();
            SetMainWindowButtonText();
            // The linked model is shown before NextIsEnabled is raised, so the re-evaluation sees
            // the child's state.
            LinkedViewModelVM?.OnShowPage();
            OnPropertyChanged(nameof(NextIsEnabled));

            if (ShouldResetToDefaults)
            {
                // The linked model is reset before this page, and each flag is cleared after its
                // own reset.
                if (LinkedViewModelVM != null)
                {
                    LinkedViewModelVM.SetDefaultValues();
                    LinkedViewModelVM.ShouldResetToDefaults = false;
                }

                SetDefaultValues();
                ShouldResetToDefaults = false;
            }
        }

        public virtual void OnHidePage()
        {
            // Applies a default reset that was deferred until the page is left.
            if (SetDefaultValuesPending)
            {
                SetDefaultValues();
                SetDefaultValuesPending = false;
            }
        }

        /// <summary>
        /// Picks one source, in this order: the wizard profile when UseProfile is on and
        /// ProfilePath is non-empty, then saved field states if this page type was marked by
        /// SaveFieldStates, then initial values.
        /// </summary>
        public void SetDefaultValues()
        {
            // if wizard is set to use profile than try to load values and set them
            if (Wizard.UseProfile && !string.IsNullOrEmpty(Wizard.ProfilePath))
            {
                LoadFromProfile(true);
            }
            else if (_useSavedValues.TryGetValue(GetType().ToString(), out bool toggled) && toggled)
            {
                LoadFieldStates();
            }
            else
            {
                SetInitialValues();
            }
        }

        public virtual void OnReopen()
        {
            SetDefaultValues();

            // forward reopen 
            if (LinkedViewModelVM != null)
                LinkedViewModelVM.SetDefaultValues();
        }

        /// <summary>
        /// The base hooks only forward to the linked model. An override that does not call base
        /// stops that forwarding.
        /// </summary>
        protected virtual void LoadFieldStates()
        {
            LinkedViewModelVM?.LoadFieldStates();
        }

        public virtual void LoadFromProfile(bool resetData)
        {
            LinkedViewModelVM?.LoadFromProfile(resetData);
        }

        public virtual void SaveToProfile()
        {
            LinkedViewModelVM?.SaveToProfile();
        }

        public virtual void SetInitialValues()
        {
            LinkedViewModelVM?.SetInitialValues();
        }

        public virtual void SaveFieldStates()
        {
            // save info that field values are conserved
            _useSavedValues[GetType().ToString()] = true;
            LinkedViewModelVM?.SaveFieldStates();
        }

        public bool CloseEnabled
        {
            get => _closeEnabled;
            set
            {
                if (_closeEnabled == value) return;
                _closeEnabled = value;
                OnPropertyChanged();
            }
        }

        public bool FirstStepEnabled
        {
            get => _firstStepIsEnabled;
            set
            {
                if (_firstStepIsEnabled == value) return;
                _firstStepIsEnabled = value;
                OnPropertyChanged();
            }
        }

        public bool SetDefaultValuesPending
        {
            get => _setDefaultValuesPending;
            set
            {
                if (_setDefaultValuesPending == value) return;
                _setDefaultValuesPending = value;
                OnPropertyChanged();
            }
        }

        public virtual void Refresh()
        {
        }

        private void InitLocalizableErrorProperties()
        {
            _errorText = new Localizable();
            // Relays changes in the error text as notifications for the derived visibility
            // properties, so bindings on them refresh.
            _errorText.PropertyChanged += (sender, args) =>
            {
                // Change of the main Text resets the detailed parts
                if (args.PropertyName == nameof(ErrorText.TranslationId))
                    ErrorDescription.TranslationId = 0;

                OnPropertyChanged(nameof(ErrorText));
                OnPropertyChanged(nameof(ErrorTextVisibility));
                OnPropertyChanged(nameof(ErrorTextInvertedVisibility));
                OnPropertyChanged(nameof(ErrorIcoVisibility));
            };

            _errorDescription = new Localizable();
            _errorDescription.PropertyChanged += (sender, args) =>
            {
                OnPropertyChanged(nameof(ErrorDescription));
                OnPropertyChanged(nameof(ErrorDescriptionIsSet));
                OnPropertyChanged(nameof(ErrorDescriptionVisibility));
            };
        }

        // displayed next to ErrorTextBox
        public ImageSource IcoErrorBlock
        {
            get
            {
                // MessageBoxImage values share numbers: Exclamation equals Warning, Error equals
                // Hand and Stop, and Asterisk equals Information. The default Exclamation
                // therefore shows the warning icon. None or a missing resource gives null.
                switch (ErrorMessageImage)
                {
                    case MessageBoxImage.Asterisk:
                        return Application.Current.TryFindResource("IcoInformation") as ImageSource;
                    case MessageBoxImage.Error:
                        return Application.Current.TryFindResource("IcoError") as ImageSource;
                    case MessageBoxImage.Warning:
                        return Application.Current.TryFindResource("IcoWarning") as ImageSource;
                    case MessageBoxImage.Question:
                        return Application.Current.TryFindResource("IcoQuestion") as ImageSource;
                }

                return null;
            }
        }

        private MessageBoxImage _errorMessageImage = MessageBoxImage.Exclamation;
        private Brush _errorTextColor = Brushes.Red;

        public MessageBoxImage ErrorMessageImage
        {
            get => _errorMessageImage;
            set
            {
                if (_errorMessageImage == value) return;
                _errorMessageImage = value;
                OnPropertyChanged();
                // The icon is derived from the image, so its binding has to be told to refresh
                // too.
                OnPropertyChanged(nameof(IcoErrorBlock));
            }
        }

        public Visibility ErrorIcoVisibility
        {
            get
            {
                // Hidden rather than Collapsed, so the icon keeps its layout space when there is
                // no error.
                return ErrorText.TranslationId == 0 ? Visibility.Hidden: Visibility.Visible;
            }
        }


        public Localizable ErrorText
        {
            get => _errorText;
        }

        public Visibility ErrorTextVisibility
        {
            get
            {
                return ErrorText.TranslationId == 0 ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public Visibility ErrorTextInvertedVisibility
        {
            get
            {
                // The inverse of ErrorTextVisibility, for content shown only while there is no
                // error.
                return ErrorText.TranslationId == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Localizable ErrorDescription
        {
            get => _errorDescription;
        }

        // can be used to show / hide error description, error details depending if the error description is set or not
        public bool ErrorDescriptionIsSet
        {
            get => _errorDescription.TranslationId != 0;
        }

        public Visibility ErrorDescriptionVisibility
        {
            get
            {
                return ErrorDescription.TranslationId == 0 ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void InitLocalizablePageProperties()
        {
            pageName = new Localizable();
            // Re-raises PageName when the localized name changes, for example after a language
            // switch.
            pageName.PropertyChanged += (sender, args) =>
            {
                OnPropertyChanged(nameof(PageName));
            };
            _nextButtonText = new Localizable();
            _previousButtonText = new Localizable();
            _mainWindowButtonText = new Localizable();
            _reopenWizardButtonText = new Localizable(9023); //Reopen this Wizard
            _savePreferencesButtonText = new Localizable(9365); // Save Preferences
        }

        public Localizable MainWindowButtonText
        {
            get => _mainWindowButtonText;
        }

        protected virtual void SetMainWindowButtonText()
        {
             _mainWindowButtonText.TranslationId = 8460; // main menu
        }

        public virtual Visibility MainWindowButtonVisibility
        {
            get
            {
                // Shown only while the wizard's current page is the last one in Pages.
                return Wizard.CurrentPage == Wizard.Pages.LastOrDefault() ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool PreviousIsEnabled
        {
            // A page that is not current is always reported enabled. Only the current page asks
            // CanMoveToPreviousPage.
            get => !IsCurrentPage || CanMoveToPreviousPage();
            set
            {
                if (_previousIsEnabled == value) return;
                _previousIsEnabled = value;
                OnPropertyChanged();
            }
        }

        public Localizable PreviousButtonText
        {
            get => _previousButtonText;
        }

        protected virtual void SetPreviousButtonText()
        {
            _previousButtonText.TranslationId = Wizard.FirstPage.Model == this ? 8654 : 8458; // back <- | previous
        }

        public virtual Visibility PreviousButtonVisibility
        {
            get
            {
                // The inverse of MainWindowButtonVisibility, so Previous and the main-window
                // button never appear together.
                return Wizard.CurrentPage == Wizard.Pages.Last() ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        protected virtual bool IsPreProgressPage
        {
            get
            {
                var numPages = Wizard.Pages.Count;
                // The second-to-last page needs at least two pages. With 4 pages, this is the page
                // at index 2.
                return numPages > 1 && Wizard.Pages[numPages - 2].Model == this;
            }
        }

        protected virtual bool IsLastPage
        {
            get
            {
                var numPages = Wizard.Pages.Count;
                // Requires more than one page, so in a single-page wizard the only page is never
                // treated as last.
                return numPages > 1 && Wizard.Pages[numPages - 1].Model == this;
            }
        }

        public bool NextIsEnabled
        {
            // Only the current page runs validation, because CanMoveToNextPage also rewrites
            // ErrorText. Other pages report true.
            get => !IsCurrentPage || CanMoveToNextPage();
            set
            {
                if (_nextIsEnabled == value) return;
                _nextIsEnabled = value;
                OnPropertyChanged();
            }
        }

        public Localizable NextButtonText
        {
            get => _nextButtonText;
        }

        public virtual void SetNextButtonText()
        {
            // Order of precedence: locked wizard first, then the page before the last, then the
            // last page, then the default.
            if (!Wizard.IsWizardUnlocked)
                _nextButtonText.TranslationId = 9120;
            else if (IsPreProgressPage)
                _nextButtonText.TranslationId = Wizard.PreProgressPageNextBtnTextTranslationId;
            else if (IsLastPage)
                _nextButtonText.TranslationId = 5004; // finish
            else
                _nextButtonText.TranslationId = 8459; // next ->
        }

        public virtual Visibility NextButtonVisibility
        {
            get
            {
                return Visibility.Visible;
            }
        }

        public virtual Style NextButtonStyle
        {
            get
            {
                return Application.Current.TryFindResource("Button") as Style;
            }
        }

        public virtual bool NextButtonUacRequired
        {
            get
            {
                return false;
            }
        }

        private int _forcedNextButtonTranslationId = -1;

        public int ForcedNextButtonTranslationId
        {
            get => _forcedNextButtonTranslationId;
            set
            {
                if (_forcedNextButtonTranslationId == value) return;
                _forcedNextButtonTranslationId = value;
                OnPropertyChanged();
            }
        }

        public virtual Localizable ReopenWizardButtonText { get => _reopenWizardButtonText; }
        public virtual Visibility ReopenWizardButtonVisibility { get => Visibility.Collapsed; }
        public virtual Localizable SavePreferencesButtonText { get => _savePreferencesButtonText; }
        public virtual Visibility SavePreferencesButtonVisibility { get => Visibility.Collapsed; }

        public bool IsAddToICEnabled
        {
            // The setting is read as an integer defaulting to 1. Any non-zero value means enabled.
            get => Convert.ToBoolean(BaseApp.settings.GetInt("AddToIC", "", 1));
        }

        public void RefreshNextIsEnabled()
        {
            // Going through OnPropertyChanged also notifies the parent through
            // LinkedViewModelAction.
            OnPropertyChanged(nameof(NextIsEnabled));
        }
    }
}
