using DotNetCommon;
using DotNetCommon.Interfaces;
using DotNetCommon.ViewModel.Base;
using DotNetCommon.ViewModel.Wizards;
using DTClient.View;

namespace DTClient
{
    /// <summary>
    /// Creates the main window with its view model and the program's wizard host.
    /// </summary>
    public class MainWindowFactory : IMainWindowFactory
    {
        public BaseMainWindow CreateMainWindow()
        {
            return new MainWindow(new BaseMainWindowVM(new WizardHost()));
        }
    }
}
