using DotNetCommon;
using DotNetCommon.App;
using DotNetCommon.Interfaces;
using DotNetCommon.ViewModel.Wizards.Base;
using DTClient.View;

namespace DTClient
{
    /// <summary>
    /// The application: it hands the page view factory to the wizards, has the main window created
    /// once the start has passed, and refreshes the shown wizard after the bus service has been
    /// reconnected.
    /// </summary>
    public class App : BaseDSServiceApp
    {
        public App()
        {
            DTWizardBase.WizardViewFactory = new WizardViewFactory();
            onServiceStoppedEvent += RefreshCurrentWizard;
        }

        protected override IMainWindowFactory MainWindowFactory { get; } = new MainWindowFactory();

        /// <summary>
        /// The pages read the devices again from the reconnected service.
        /// </summary>
        private void RefreshCurrentWizard()
        {
            (MainWindow as BaseMainWindow)?.BaseMainWindowVM.WizardHost.RefreshCurrentWizard();
        }
    }
}
