using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using DotNetCommon.AdminRightsFeatures;
using DotNetCommon.Interfaces;
using DotNetCommon.License;
using DotNetCommon.Licensing;
using DotNetCommon.Utils;
using EngineLib;

namespace DotNetCommon
{
    /// <summary>
    /// WPF application base. Its start initialises the engine, hands the engine's language strings
    /// to the framework's localization, loads settings and user preferences, runs
    /// OnStartupAfterEngineInited and the licence check, and only then creates the main window. It also holds the
    /// process-wide state that wizards and windows read.
    /// </summary>
    public abstract class BaseApp : Application
    {
        #region static members
        /// <summary>
        /// Navigation flags set by the main window around a wizard move, so page handlers can tell
        /// which way navigation goes.
        /// </summary>
        public static bool NextPressed;
        public static bool PreviousPressed;
        public static bool bFileDialogOpened;
        /// <summary>
        /// Index of the drive last chosen on a device page, shared by all wizards.
        /// </summary>
        public static int CurrentDevice;
        public static bool RestartApplication;
        public static bool RestartSystem;

        public static ISettings settings;
        public static ILanguageManager langManager;
        public static UserPreferences UserPreferencesManager;
        public static LicenseManager m_License;
        public static LicenseViewModel LicenseViewModel;
        public static AdminOperationsDecider AdminOperationsDecider;

        /// <summary>
        /// Called by the engine's device monitor on its own thread when a drive changes.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate void DeviceChangedDelegate([MarshalAs(UnmanagedType.LPWStr)] string deviceId, [MarshalAs(UnmanagedType.Bool)] bool isVirtual, IntPtr context);
        public static event DeviceChangedDelegate deviceChangedEvent;
        /// <summary>
        /// Kept in a field so the delegate handed to native code is not collected.
        /// </summary>
        private static DeviceChangedDelegate _devicesMonitorHandler;
        #endregion //static members

        /// <summary>
        /// Creates the program's main window once the start has passed.
        /// </summary>
        protected abstract IMainWindowFactory MainWindowFactory { get; }

        /// <summary>
        /// Creates the application through the factory and runs it. On exit the elevated helper is
        /// asked to exit too, and a restart or reboot agreed to before the exit is carried out.
        /// </summary>
        public static int Run(IMainAppFactory appFactory)
        {
            int exitCode = appFactory.CreateMainApp().Run();
            AdminOperationsDecider?.SendShutdownCommand();
            if (RestartSystem)
                Process.Start("shutdown.exe", "/r /t 0");
            else if (RestartApplication)
                Process.Start(Process.GetCurrentProcess().MainModule.FileName);
            return exitCode;
        }

        protected string SupportUrl => "https://www.product-site.example/contacts/producttechnicalsupport";

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Dialogs shown before the main window must not end the application when they close.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            IDaemonProEngine engine = EngineHelper.DaemonEngine;
            AdminOperationsDecider = new AdminOperationsDecider();
            engine.Initialization(IntPtr.Zero, out int adminRequired, out int rebootRequired);
            // What the engine could not set up without elevation is done by the elevated helper.
            if (adminRequired != 0)
                AdminOperationsDecider.Initialization(IntPtr.Zero, out adminRequired, out rebootRequired);

            langManager = engine.GetLanguageManager();
            DTLocalization.StringProvider = id => langManager.GetString(id);
            RegistryHelper.ProductKeyPath = Settings.RegistryKeySettingsProduct();
            settings = engine.GetSettings();
            UserPreferencesManager = new UserPreferences(settings);

            _devicesMonitorHandler = (deviceId, isVirtual, context) => deviceChangedEvent?.Invoke(deviceId, isVirtual, context);
            engine.GetDeviceManager().DevicesMonitorAddHandler(Marshal.GetFunctionPointerForDelegate(_devicesMonitorHandler), IntPtr.Zero);

            if (!OnStartupAfterEngineInited())
            {
                Shutdown();
                return;
            }

            // The licence wizard that the check may show reaches the services connected above.
            m_License = new LicenseManager();
            if (!m_License.CheckOnStartup())
            {
                Shutdown();
                return;
            }
            LicenseViewModel = new LicenseViewModel();
            LicenseViewModel.RefreshLicenseInfo();
            LicenseViewModel.RefreshFeatures(true);

            // A reboot the engine asked for is offered once the application is otherwise ready.
            if (rebootRequired != 0 && DTMessageBox.Show(DTLocalization.GetString(8461),
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                RestartSystem = true;
                Shutdown();
                return;
            }

            MainWindow = MainWindowFactory.CreateMainWindow();
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            MainWindow.Show();
        }

        /// <summary>
        /// Runs after the engine and settings are ready, before the licence check and the main
        /// window. Returning false ends the start.
        /// </summary>
        protected virtual bool OnStartupAfterEngineInited()
        {
            return true;
        }

        /// <summary>
        /// Applies a monitor's scale to the main window's visual tree; the window does not call
        /// WPF's own handling.
        /// </summary>
        public void OnDPIChanged(double pixelsPerDip)
        {
            if (MainWindow != null)
                VisualTreeHelper.SetRootDpi(MainWindow, new DpiScale(pixelsPerDip, pixelsPerDip));
        }

        #region licence state
        public static bool IsFeatureActivated(string featureGuid)
        {
            return LicenseViewModel != null && LicenseViewModel.IsFeatureActivated(featureGuid);
        }

        public static bool IsUpdateAvailable()
        {
            return LicenseViewModel != null && LicenseViewModel.IsUpdateAvailable();
        }

        /// <summary>
        /// Selects the feature on the licence page and shows that page in the main window.
        /// </summary>
        public static void ShowFeatureIntoLicenseWindow(string featureGuid)
        {
            LicenseViewModel.ShowFeature(featureGuid);
            if (Current.MainWindow is BaseMainWindow mainWindow)
                mainWindow.BaseMainWindowVM.CurrentContent = LicenseViewModel;
        }
        #endregion

        public static void TraceWrite(string message)
        {
            Tracer.TraceWrite(message);
        }

        #region user32
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern int BroadcastSystemMessage(uint flags, ref uint lpInfo, uint msg, int wParam, int lParam);
        #endregion
    }
}
