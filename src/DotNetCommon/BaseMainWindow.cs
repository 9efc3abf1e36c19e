/*
 * Base class for the application's main window: it binds a BaseMainWindowVM to the window, sends
 * wizard navigation (the Back key and the Back, Next, Reopen and Main window buttons) to the
 * current wizard in the view model's WizardHost, and gates closing through RequestClose. Closing
 * passes up to three checks in order: no dialog is open, WizardHost.RequestClose agrees, and, when
 * the ConfirmExitGui preference is on and ForceClose is not set, the user answers Yes; only then
 * is the closing event fired and preferences saved. After Loaded, a Win32 hook handles registered
 * messages for uninstall exit, window restore and preference changes, plus device arrival and
 * removal. BaseApp.NextPressed and PreviousPressed are set around each wizard move and cleared
 * afterwards.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.ExtensionMethods;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Base;
using DotNetCommon.ViewModel.Wizards.Base;
using JalraLia.NET.Common.DSBaseWindow;
using Microsoft.Win32;
using ProjectType = DotNetCommon.ViewModel.Wizards.Base.ProjectType;

namespace DotNetCommon
{
    public class BaseMainWindow : PositionStateRememberingWindow
    {
        /// <summary>
        /// Guards the RestoreWindow message handler. While it is false the message is ignored, and
        /// the handler clears it during its own work so a nested restore message is dropped. It
        /// defaults to false, so restoring stays off until a derived class sets it.
        /// </summary>
        protected bool CanRestoreWindow;
        const uint WM_CLOSE = 0x0010;
        const uint WM_QUERYENDSESSION = 0x0011;
        const uint WM_ENDSESSION = 0x0016;
        const uint WM_GETMINMAXINFO = 0x0024;
        const int WS_DISABLED = 0x08000000;
        const uint WM_DEVICECHANGE = 0x0219;
        const uint WM_DPICHANGED = 0x02E0;
        const int DBT_DEVICEARRIVAL = 0x8000;
        const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        /// <summary>
        /// Ids obtained by registering strings with the system, so every process that registers the
        /// same string gets the same id. The preferences id uses the same string that
        /// UserPreferences.Save broadcasts, which lets other instances reload after a save.
        /// </summary>
        protected static uint UninstallExit = RegisterWindowMessage("{F7F126C7-43D4-491c-AC47-9F0746EA80B2}");
        protected static uint RestoreWindow = RegisterWindowMessage("DAEMON Tools Lite");
        protected static uint PreferencesChangedMessage = RegisterWindowMessage("{1abc3c99-6548-400e-94bb-96c72e4e4f3d}");
        const int GWL_STYLE = -16;

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern uint RegisterWindowMessage(string lpString);
        [DllImport("user32.dll")]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public BaseMainWindowVM BaseMainWindowVM { get; set; }

        /// <summary>
        /// Once set, WindowClosing skips the exit confirmation. Close(bool) sets it and nothing
        /// here clears it.
        /// </summary>
        public bool ForceClose;

        /// <summary>
        /// Both the typed view model and the WPF DataContext point to the same object. A language
        /// change reruns UpdateLicense, which does nothing in this class unless overridden.
        /// </summary>
        public BaseMainWindow(BaseMainWindowVM dataContext) : base()
        {
            BaseMainWindowVM = dataContext;
            DataContext = dataContext;

            TranslationManager.Instance.LanguageChanged += (s, a) => UpdateLicense();
            SystemEvents.SessionEnding += SystemEvents_SessionEnding;
            Loaded += OnWindowLoaded;
            Activated += MainWindow_Activated;
            Closing += WindowClosing;
            DragEnter += MainWindow_OnDragEnter;
            KeyDown += MainWindow_OnKeyDown;
        }
        protected virtual void SetDataContext(BaseMainWindowVM dataContext)
        {
            BaseMainWindowVM = dataContext;
            DataContext = dataContext;
        }
        /// <summary>
        /// Cancels a Windows logoff or shutdown while the engine's media manager reports a device
        /// operation in progress, meaning any nonzero flag.
        /// </summary>
        private void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            EngineHelper.DaemonEngine.GetMediaManager().IsDeviceInProgress(out var isInProgress);
            if (isInProgress != 0)
                e.Cancel = true;
        }

        /// <summary>
        /// Backspace acts as a wizard navigation button, but only while the wizard host is shown
        /// and a wizard is open. The first visible button among Reopen, Previous and Main window
        /// wins, checked in that order, and its handler is called with null sender and arguments.
        /// </summary>
        protected void MainWindow_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Back)
            {
                if (BaseMainWindowVM.CurrentContent == BaseMainWindowVM.WizardHost && BaseMainWindowVM.WizardHost.CurrentWizard != null)
                {
                    if (BaseMainWindowVM.WizardHost.CurrentWizard.CurrentPage.Model.ReopenWizardButtonVisibility == Visibility.Visible)
                        ReopenWizardButton_Click(null, null);
                    else if (BaseMainWindowVM.WizardHost.CurrentWizard.CurrentPage.Model.PreviousButtonVisibility == Visibility.Visible)
                        BackButton_Click(null, null);
                    else if (BaseMainWindowVM.WizardHost.CurrentWizard.CurrentPage.Model.MainWindowButtonVisibility == Visibility.Visible)
                        MainWindowButton_Click(null, null);
                }
            }
        }

        public void MainWindowButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes the current wizard, identified by its type, and expects a wizard to be open.
            BaseMainWindowVM.RequestCloseWizard(BaseMainWindowVM.WizardHost.CurrentWizard.WizardType);
        }

        public void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // The flags are set before moving so page code can tell the direction. PreviousPressed
            // is cleared afterwards, and NextPressed stays false.
            BaseApp.PreviousPressed = true;
            BaseApp.NextPressed = false;
            var wizard = BaseMainWindowVM.WizardHost.CurrentWizard;
            // On the first page the previous command runs without checking CanExecute. On any
            // other page CanExecute decides whether it runs.
            if (wizard.CurrentPage == wizard.Pages[0])
            {
                wizard.MovePreviousCommand.Execute(null);
            }
            else if (wizard.MovePreviousCommand.CanExecute(null))
            {
                wizard.MovePreviousCommand.Execute(null);
            }
            BaseApp.PreviousPressed = false;
        }

        public void NextButton_Click(object sender, RoutedEventArgs e)
        {
            // CheckFeatureState can stop the move before any flag is touched.
            if (!BaseMainWindowVM.WizardHost.CurrentWizard.CheckFeatureState()) return;
    
            BaseApp.NextPressed = true;
            BaseApp.PreviousPressed = false;

            // A one-page wizard gets OnShowPage called for its current page, with a null second
            // argument, before MoveNext runs.
            if (BaseMainWindowVM.WizardHost.CurrentWizard.Pages.Count == 1)
                BaseMainWindowVM.WizardHost.CurrentWizard.OnShowPage(BaseMainWindowVM.WizardHost.CurrentWizard.CurrentPage, null);

            if (BaseMainWindowVM.WizardHost.CurrentWizard != null)
                BaseMainWindowVM.WizardHost.CurrentWizard.MoveNextCommand.Execute(null);

            BaseApp.NextPressed = false;
        }

        public void ReopenWizardButton_Click(object sender, RoutedEventArgs e)
        {
            BaseApp.NextPressed = true;
            BaseApp.PreviousPressed = false;

            // Acts only on the last page. If the page model's move-next succeeds, the page is
            // hidden, the wizard is rewound to FirstPage and the view model reopens it. On other
            // pages only the flags toggle.
            if (BaseMainWindowVM.WizardHost.CurrentWizard.CurrentPage == BaseMainWindowVM.WizardHost.CurrentWizard.Pages.Last())
            {
                if (BaseMainWindowVM.WizardHost.CurrentWizard.CurrentPage.Model.MoveNextPageCommandExecute())
                {
                    BaseMainWindowVM.WizardHost.CurrentWizard.CurrentPage.Model.OnHidePage();
                    BaseMainWindowVM.WizardHost.CurrentWizard.CurrentPage = BaseMainWindowVM.WizardHost.CurrentWizard.FirstPage;
                    ReopenWizard();
                }
            }
            BaseApp.NextPressed = false;
        }

        public void RequestShowWizard(ProjectType wizardType)
        {
            BaseMainWindowVM.RequestShowWizard(wizardType);
        }

        private void CloseWizard()
        {
            BaseMainWindowVM.CloseWizard();
        }

        private void ShowWizard()
        {
            BaseMainWindowVM.ShowWizard();
        }

        private void ReopenWizard()
        {
            BaseMainWindowVM.ReopenWizard();
        }

        /// <summary>
        ///     Запрос закрытия программы. По умолчанию запрашивается согласие пользователя при закрытии.
        /// Используйте параметр forceClose - для закрытия без лишних вопросов. Может быть использовано как
        /// альтернатива стандартному закрытию (Window.Close не запрашивает подтверждение закрытия и не проверяет
        /// ожидаемые задачи в Вашей программе.)
        /// </summary>
        /// <param name="forceClose">Закрыть без предварительного подтверждения</param>
        public void Close(bool forceClose)
        {
            // Close() raises Closing, so WindowClosing calls RequestClose again on this path.
            if (forceClose) ForceClose = true;
            if (RequestClose())
                Close();
        }

        /// <summary>
        /// Runs for every close. A refusal from RequestClose or a No to the exit question cancels
        /// the event, and OnClosingAllowed runs only when both pass.
        /// </summary>
        protected virtual void WindowClosing(object sender, CancelEventArgs e)
        {
            if (!RequestClose())
            {
                e.Cancel = true;
                return;
            }
            // The exit question appears only when ConfirmExitGui is on, and UserPreferences.Load
            // defaults it to off.
            if (BaseApp.UserPreferencesManager.ConfirmExitGui && !ForceClose)
            {
                if (DTMessageBox.Show(DTLocalization.GetString(4056),
                        MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    e.Cancel = true;
                    return;
                }
            }
            OnClosingAllowed();
        }

        /// <summary>
        /// Fires the application closing event before saving preferences. Saving also broadcasts
        /// the preferences-changed message to other applications.
        /// </summary>
        protected virtual void OnClosingAllowed()
        {
            EventAggregator.FireApplicationClosing();
            BaseApp.UserPreferencesManager.Save();
        }

        /// <summary>
        /// With requestUserPermission false this is just RequestClose. Otherwise the wizard host is
        /// not consulted and one question is asked: restart without reboot sets
        /// BaseApp.RestartApplication on Yes, reboot (whatever the restart flag) sets RestartSystem
        /// on Yes, and with neither flag the general exit question is asked. Any No returns false.
        /// </summary>
        public bool RequestCloseWithPermissions(bool requestUserPermission, bool applicationRestartRequired = false,
            bool systemRebootRequired = false)
        {
            if (IsAnyDialogOpened)
                return false;
            if (requestUserPermission)
            {
                if (applicationRestartRequired && !systemRebootRequired)
                {
                    if (DTMessageBox.Show(DTLocalization.GetString(8462),
                            MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        BaseApp.RestartApplication = true;
                        return true;
                    }
                }
                else if (systemRebootRequired)
                {
                    if (DTMessageBox.Show(DTLocalization.GetString(8461),
                            MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        BaseApp.RestartSystem = true;
                        return true;
                    }
                }
                else if (DTMessageBox.Show(DTLocalization.GetString(4056),
                             MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    return true;
                }

                return false;
            }
            else
                return RequestClose();
        }

        /// <summary>
        /// Returns false while any dialog is open. A null view model, or a wizard host that agrees
        /// to close, returns true. Otherwise the error message is shown, modal or not as the
        /// arguments choose, and both restart flags are reset so a refused close cannot restart
        /// later.
        /// </summary>
        public bool RequestClose(bool showUnableToCloseMessage = true, bool isModalUnableToCloseMessage = true)
        {
            if (IsAnyDialogOpened)
                return false;
            if (BaseMainWindowVM == null || BaseMainWindowVM.WizardHost.RequestClose())
                return true;
            if (showUnableToCloseMessage)
            {
                if (isModalUnableToCloseMessage)
                {
                    DTMessageBox.Show(DTLocalization.GetString(4388), MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    DTMessageBox.ShowNonBlocking(DTLocalization.GetString(4388), MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
            }

            BaseApp.RestartSystem = false;
            BaseApp.RestartApplication = false;
            return false;
        }

        /// <summary>
        /// Hook for derived windows. It is called on every language change and is empty here.
        /// </summary>
        public virtual void UpdateLicense()
        {
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The root visual of the handle's source is cast to this class and used for the
            // restore steps.
            BaseMainWindow mainWindow =
                (BaseMainWindow) HwndSource.FromHwnd(hwnd).RootVisual;
            // On the uninstall message the process exits with code 0 only if the wizard host
            // agrees to close and RequestCloseWithPermissions(false, true) passes. With false as
            // its first argument that call reduces to RequestClose. If the wizard host refuses,
            // handled is set false.
            if ((uint) msg == UninstallExit)
            {
                if (mainWindow != null && BaseMainWindowVM != null && BaseMainWindowVM.WizardHost != null &&
                    BaseMainWindowVM.WizardHost.RequestClose())
                {
                    if (RequestCloseWithPermissions(false, true))
                    {
                        Environment.Exit(0);
                        handled = true;
                    }
                }
                else
                {
                    handled = false;
                }
            }
            if ((uint)msg == RestoreWindow)
            {
                if (!CanRestoreWindow)
                {
                    return IntPtr.Zero;
                }
                CanRestoreWindow = false;
                bool disabled = false;
                // The disabled style is read before the window is brought forward and applied
                // again afterwards, so a window that was disabled stays disabled.
                if ((GetWindowLong(hwnd, GWL_STYLE) & WS_DISABLED) != 0)
                    disabled = true;
                mainWindow.PutWindowOnTop();
                // Setting Topmost on and then off raises the window above others without leaving
                // it pinned on top.
                mainWindow.Topmost = true;
                mainWindow.Topmost = false;
                BaseApp.m_License.CheckLicenseAsync();
                if(disabled)
                    SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) | WS_DISABLED);
                CanRestoreWindow = true;
            }

            if ((uint)msg == WM_DEVICECHANGE)
            {
                int wplow = wParam.ToInt32();
                // Only device arrival and remove-complete events fire the disk added/removed
                // event, which goes through ThreadHelper on the main dispatcher.
                if (wplow == DBT_DEVICEARRIVAL || wplow == DBT_DEVICEREMOVECOMPLETE)
                {
                    ThreadHelper.ExecuteInMainDispatcher(EventAggregator.FireDiskAddedRemoved, false);
                }
            }
            // Sent by UserPreferences.Save in another process, so this instance rereads the shared
            // settings.
            if ((uint)msg == PreferencesChangedMessage)
                 BaseApp.UserPreferencesManager.Reload();
            return IntPtr.Zero;
        }
        /// <summary>
        /// A second hook, added next to WndProc, that derived windows override to handle their own
        /// messages. The base returns zero and leaves handled as it was.
        /// </summary>
        protected virtual IntPtr WndProcVirtual(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return IntPtr.Zero;
        }

        protected virtual void PutWindowOnTop()
        {
            // Queued at Background priority, so the restore and activation run after pending
            // dispatcher work rather than inline. A minimized window is set to Normal first.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (WindowState == WindowState.Minimized)
                    WindowState = WindowState.Normal;
                Activate();
                this.StopFlashingWindow();
            }));
        }
        protected void MainWindow_OnDragEnter(object sender, DragEventArgs e)
        {
            Activate();
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // The window handle exists only once the window has loaded, so both hooks are attached
            // here. The window is shown if it is still hidden and then brought forward.
            var source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            source.AddHook(WndProc);
            source.AddHook(WndProcVirtual);

            if (!IsVisible)
                Show();
            
            PutWindowOnTop();

            BaseApp.TraceWrite("*** Launched ***");
        }

        protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
        {
            // Passes the new pixels-per-DIP value to the application object, which must be a
            // BaseApp.
            var baseApp = (BaseApp)Application.Current;
            baseApp.OnDPIChanged(newDpi.PixelsPerDip);
        }

        private void MainWindow_Activated(object sender, EventArgs args)
        {
            this.StopFlashingWindow();
        }
    }
}
