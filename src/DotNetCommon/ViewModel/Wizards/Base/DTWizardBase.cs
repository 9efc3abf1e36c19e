using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon.Interfaces;
using DotNetCommon.Utils;
using DotNetCommon.View.SecondaryWindows;
using DotNetCommon.ViewModel.Wizards.Pages;
using DotNetCommon.ViewModel.Wizards.Pages.Preferences;

namespace DotNetCommon.ViewModel.Wizards.Base
{
    /// <summary>
    /// Base of every wizard: its pages, the current page and moving between them, the licence
    /// feature it needs, and the profile its settings can be saved to and loaded from. Subclasses
    /// add their pages in CreatePages and start their engine call in OnShowPage.
    /// </summary>
    public abstract class DTWizardBase : NotifyPropertyChangedObject
    {
        /// <summary>
        /// Makes the page views; the application hands in its own factory at start.
        /// </summary>
        public static IWizardViewFactory WizardViewFactory { get; set; }

        protected List<WizardPageViewAndModel> pages;
        protected readonly DTWizardHostBase wizardHost;
        private WizardPageViewAndModel _currentPage;
        private bool _isCurrentWizardActive;
        private RelayCommand _moveNextCommand;
        private RelayCommand _movePreviousCommand;
        private RelayCommand _helpCommand;
        private RelayCommand _learnMoreCommand;
        private RelayCommand _saveProfileCommand;

        protected DTWizardBase(DTWizardHostBase wizardModel, ProjectType wizardType)
        {
            wizardHost = wizardModel;
            WizardType = wizardType;
        }

        /// <summary>
        /// Called when the pages are first needed, after the subclass's constructor has run.
        /// </summary>
        protected virtual void CreatePages()
        {
            pages = new List<WizardPageViewAndModel>();
        }

        public ProjectType WizardType { get; }

        public List<WizardPageViewAndModel> Pages
        {
            get
            {
                if (pages == null)
                    CreatePages();
                return pages;
            }
        }

        public WizardPageViewAndModel FirstPage => Pages.FirstOrDefault();

        public WizardPageViewAndModel LastPage => Pages.LastOrDefault();

        /// <summary>
        /// Setting a page shows it: the old page is marked not current and the wizard's OnShowPage
        /// runs for the new one, which is where the operations start.
        /// </summary>
        public WizardPageViewAndModel CurrentPage
        {
            get => _currentPage;
            set
            {
                if (value == _currentPage)
                    return;
                var oldPage = _currentPage;
                _currentPage = value;
                if (oldPage != null)
                    oldPage.Model.IsCurrentPage = false;
                if (value != null)
                    value.Model.IsCurrentPage = true;
                OnPropertyChanged(nameof(CurrentPage));
                if (value != null)
                    OnShowPage(value, oldPage);
                RefreshCommands();
            }
        }

        public virtual void OnShowPage(WizardPageViewAndModel newPageViewAndModelPair, WizardPageViewAndModel oldPageViewAndModelPair = null)
        {
            newPageViewAndModelPair.Model.OnShowPage();
        }

        public bool IsCurrentWizardActive
        {
            get => _isCurrentWizardActive;
            set
            {
                if (_isCurrentWizardActive == value)
                    return;
                _isCurrentWizardActive = value;
                OnPropertyChanged(nameof(IsCurrentWizardActive));
            }
        }

        /// <summary>
        /// The window the wizard is shown in, used as the owner of its dialogs.
        /// </summary>
        public Window WizardWindow => Application.Current.MainWindow;

        #region navigation
        public ICommand MoveNextCommand => _moveNextCommand ?? (_moveNextCommand = new RelayCommand(() => MoveToNextPage(), () => CurrentPage != null && CurrentPage.Model.NextIsEnabled));

        public ICommand MovePreviousCommand => _movePreviousCommand ?? (_movePreviousCommand = new RelayCommand(() => MoveToPreviousPage(), () => CurrentPage != null && CurrentPage.Model.CanMoveToPreviousPage()));

        /// <summary>
        /// Moves on when the current page agrees, or at once with skipPageCheck (a page that is not
        /// to be shown passes itself on). Moving on from the last page finishes the wizard and
        /// returns to the main window.
        /// </summary>
        public void MoveToNextPage(bool skipPageCheck = false)
        {
            if (CurrentPage == null)
                return;
            if (!skipPageCheck && !CurrentPage.Model.MoveNextPageCommandExecute())
                return;
            var index = pages.IndexOf(CurrentPage);
            CurrentPage.Model.OnHidePage();
            if (index < pages.Count - 1)
                CurrentPage = pages[index + 1];
            else
                EventAggregator.FireHideWizardPanel(this);
        }

        /// <summary>
        /// Moves back when the current page agrees; moving back from the first page leaves the
        /// wizard for the main window without asking the page.
        /// </summary>
        public void MoveToPreviousPage(bool skipPageCheck = false)
        {
            if (CurrentPage == null)
                return;
            var index = pages.IndexOf(CurrentPage);
            if (!skipPageCheck && index > 0 && !CurrentPage.Model.MovePrevPageCommandExecute())
                return;
            CurrentPage.Model.OnHidePage();
            if (index > 0)
                CurrentPage = pages[index - 1];
            else
                EventAggregator.FireHideWizardPanel(this);
        }

        public void RefreshCommands()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        public void RefreshCurrentPage()
        {
            CurrentPage?.Model.Refresh();
        }
        #endregion

        #region lifetime
        public virtual void OnOpenWizard()
        {
            IsCurrentWizardActive = true;
            RefreshCommands();
        }

        /// <summary>
        /// True when every page agrees; a page with a running operation asks the user unless
        /// silent.
        /// </summary>
        public bool CanClose(bool silent = false)
        {
            return pages == null || pages.All(page => page.Model.CanClose(silent));
        }

        /// <summary>
        /// True while an operation of the wizard runs. It asks nothing and changes nothing, so a
        /// drive change may read it from the engine's thread.
        /// </summary>
        public bool IsBusy => pages != null && pages.Any(page => page.Model is ProgressPageVM progress && progress.IsOperationInProgress);

        public virtual void Destroy()
        {
            IsCurrentWizardActive = false;
        }

        /// <summary>
        /// Remembers the values of every page, so the next run of this wizard starts from them.
        /// </summary>
        public void SaveFieldStates()
        {
            foreach (var page in Pages)
                page.Model.SaveFieldStates();
        }
        #endregion

        #region licence
        /// <summary>
        /// The licence feature the wizard needs; "free" is the base product.
        /// </summary>
        public virtual string FeatureGUID => "free";

        public bool IsWizardUnlocked => BaseApp.IsFeatureActivated(FeatureGUID);

        /// <summary>
        /// True when every option of the wizard is licensed; wizards with licensed extras narrow
        /// it to their extra feature.
        /// </summary>
        public virtual bool FullyUnlocked => IsWizardUnlocked;

        /// <summary>
        /// A locked wizard does not move on; the licence page opens on its feature instead.
        /// </summary>
        public bool CheckFeatureState()
        {
            if (IsWizardUnlocked)
                return true;
            BaseApp.ShowFeatureIntoLicenseWindow(FeatureGUID);
            return false;
        }

        public virtual int PreProgressPageNextBtnTextTranslationId => 8459; // next ->

        public virtual bool IsVisibleLearnMoreBtn => false;

        public ICommand LearnMoreCommand => _learnMoreCommand ?? (_learnMoreCommand = new RelayCommand(() => BaseApp.LicenseViewModel.LearnMore(FeatureGUID)));

        public ICommand HelpCommand => _helpCommand ?? (_helpCommand = new RelayCommand(WizardHelp));

        protected virtual void WizardHelp()
        {
            DSUtils.GoUrl("https://docs.example/advanced\\" + WizardType);
            SenderGoogleAnalytics.SendMessageEvent("Wizards", WizardType.ToString(), "Help", 0);
        }
        #endregion

        #region profile
        public PreferencesList Preferences { get; } = new PreferencesList();

        public bool UseProfile { get; set; }

        public string ProfilePath { get; set; }

        /// <summary>
        /// The preferences type that a profile of this wizard holds; null for a wizard without
        /// profiles.
        /// </summary>
        public Type ProfileType
        {
            get
            {
                switch (WizardType)
                {
                    case ProjectType.BurnImage: return typeof(BurnImagePreferences);
                    case ProjectType.GrabImage: return typeof(MakeDiscImagePreferences);
                    case ProjectType.CreateVHD: return typeof(CreateVHDPreferences);
                    case ProjectType.ConvertImage: return typeof(ConverterPreferences);
                    case ProjectType.CreateRAMDisc: return typeof(CreateRamPreferences);
                    case ProjectType.WriteImageUSB: return typeof(WriteImageUSBPreferences);
                    case ProjectType.CreateDataImage: return typeof(CreateDataPreferences);
                    case ProjectType.EditDataImage: return typeof(EditImagePreferences);
                    case ProjectType.BurnData: return typeof(BurnDataPreferences);
                    case ProjectType.CreateAudioImage: return typeof(CreateAudioPreferences);
                    case ProjectType.EditAudioImage: return typeof(EditAudioImagePreferences);
                    case ProjectType.BurnAudio: return typeof(BurnAudioPreferences);
                    default: return null;
                }
            }
        }

        public bool IsSetProfile => ProfileType != null;

        public bool LoadWizardProfile()
        {
            return Preferences.Deserialize(ProfilePath);
        }

        public ICommand SaveProfileCommand => _saveProfileCommand ?? (_saveProfileCommand = new RelayCommand(SaveProfile));

        /// <summary>
        /// Collects every page's settings afresh and writes them to the file the user picks.
        /// </summary>
        private void SaveProfile()
        {
            Preferences.Clear();
            foreach (var page in pages)
                page.Model.SaveToProfile();
            var dialog = new WizardProfileDialog(Preferences.GetUIPreferencesList(WizardType), WizardType.ToString()) { Owner = WizardWindow };
            dialog.ShowDialog();
            if (dialog.WindowResult == MessageBoxResult.OK)
                Preferences.Serialize(dialog.ImagePath);
        }
        #endregion
    }
}
