using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards;
using DotNetCommon.ViewModel.Wizards.Base;

namespace DotNetCommon.ViewModel.Base
{
    /// <summary>
    /// View model of the main window: what it shows (the main menu when null, the wizard host, or
    /// another page such as the licence page) and the requests to show, close and reopen a wizard.
    /// </summary>
    public class BaseMainWindowVM : NotifyPropertyChangedObject
    {
        private object _currentContent;

        public BaseMainWindowVM(DTWizardHostBase wizardHost)
        {
            WizardHost = wizardHost;
            // The host announces every wizard it shows or hides, whoever asked for it.
            EventAggregator.OnShowWizardPanel += ShowWizard;
            EventAggregator.OnHideWizardPanel += wizard => CloseWizard();
        }

        public DTWizardHostBase WizardHost { get; }

        public object CurrentContent
        {
            get => _currentContent;
            set
            {
                if (_currentContent == value)
                    return;
                EventAggregator.FireBeforeMainContentChanged();
                _currentContent = value;
                OnPropertyChanged(nameof(CurrentContent));
            }
        }

        public void RequestShowWizard(ProjectType wizardType)
        {
            WizardHost.ActivateWizard(wizardType);
        }

        /// <summary>
        /// Leaves the wizard for the main menu when it can close; the host then destroys it, so
        /// the next start begins afresh.
        /// </summary>
        public void RequestCloseWizard(ProjectType wizardType)
        {
            var wizard = WizardHost.CurrentWizard;
            if (wizard == null || !wizard.CanClose())
                return;
            EventAggregator.FireHideWizardPanel(wizard);
            EventAggregator.FireWizardClosed(wizardType.ToString());
        }

        public void ShowWizard()
        {
            CurrentContent = WizardHost;
        }

        public void CloseWizard()
        {
            if (CurrentContent == WizardHost)
                CurrentContent = null;
        }

        /// <summary>
        /// Starts the current wizard again from its first page with its pages' defaults.
        /// </summary>
        public void ReopenWizard()
        {
            var wizard = WizardHost.CurrentWizard;
            if (wizard == null)
                return;
            foreach (var page in wizard.Pages)
                page.Model.OnReopen();
            ShowWizard();
        }
    }
}
