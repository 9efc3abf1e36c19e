/*
 * Startup goes ahead only when a COM bus object can be created and wired to the static
 * device-manager and file-transfer-manager fields, which other code reads through this class. If
 * creation fails, the bus service is installed and creation is retried. If that also fails, a
 * settings reset is offered and startup stops. With automount on, autorun is blocked before
 * automount runs with this instance as the callback, and OnActionFinished releases the block.
 * OnServiceStopped rebuilds the same static fields and then notifies subscribers.
 */
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using JalraLia.NET.Common.View.SecondaryWindows.WaitDialog;
using DSECore;
using ElriNex;
using DotNetCommon.Utils;
using EngineLib;
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace DotNetCommon.App
{
    public abstract class BaseDSServiceApp: BaseApp, IDSAsyncResultHandler
    {
        #region static members
        /// <summary>
        /// Shared by all callers and replaced as a whole each time CreateDeviceManager succeeds, so
        /// a reference copied earlier still points at the previous COM object.
        /// </summary>
        public static DSBusService dsBusService;
        public static IDSDeviceManager deviceManager;
        public static IDSFileTransferManager networkDeviceManager;
        /// <summary>
        /// An instance field despite the region name: it is set only when automount starts, and
        /// OnActionFinished releases and clears it on the UI dispatcher.
        /// </summary>
        IDTAutoplayHandler autoplayHandler;
        public delegate void OnServiceStoppedDelegate();
        /// <summary>
        /// Raised by OnServiceStopped only after the static managers have been recreated, so
        /// handlers can re-read them.
        /// </summary>
        public static event OnServiceStoppedDelegate onServiceStoppedEvent;
        #endregion //static members

        /// <summary>
        /// Returning false aborts startup; true means the managers exist and automount, if enabled,
        /// has been started.
        /// </summary>
        protected override bool OnStartupAfterEngineInited()
        {
            base.OnStartupAfterEngineInited();

            if (!CreateDeviceManager())
            {
                TraceWrite("Failed to CreateDeviceManager");
                TraceWrite("AdminOperationsDecider.InstallBusService()");
                // The second attempt runs after the service install; if it fails, startup ends
                // whether or not the user chooses the reset.
                AdminOperationsDecider.InstallBusService();
                TraceWrite("Trying to CreateDeviceManager after InstallBusService");
                if (!CreateDeviceManager())
                {
                    TraceWrite("Failed to CreateDeviceManager after InstallBusService");
                    TraceWrite("Trying to Clean Certificate");
                    var result = DTMessageBox.Show(Current.MainWindow,
                                                   string.Format(DTLocalization.GetString(6611), "DAEMON Tools Lite", SupportUrl),    //The command cannot be completed. Please re-install the application{0}do you want to browse the DAEMON Tools Lite support page?
                                                   DTLocalization.GetString(6612),  //Please, restart your computer
                                                   MessageBoxButton.OKCancel,
                                                   MessageBoxImage.Error,
                                                   DTLocalization.GetString(6621),  //Reset all settings
                                                   false,
                                                   default(double),
                                                   MessageBoxResult.Cancel,
                                                   DTLocalization.GetString(5003));
                    // Only OK starts the reset; the reboot flag is read but not used.
                    if (result == MessageBoxResult.OK)
                    {
                        bool bRebootRequired;
                        AdminOperationsDecider.CleanAll(out bRebootRequired);
                    }
                    return false;
                }
            }

            //Automount
            if (settings.GetAutomount() == 1)
            {
                // Reached only when the automount setting equals 1; any other value skips both the
                // autorun block and automount.
                autoplayHandler = EngineHelper.DaemonEngine.GetAutoplayHandler();
                // Autorun stays blocked until OnActionFinished calls StopBlock, which is why this
                // instance is passed as the async result handler on the next line.
                autoplayHandler.BlockAutoRun(Convert.ToSByte('-'), 0);
                deviceManager.ExecAutomount(this);
            }

            return true;
        }

        /// <summary>
        /// Returns false on activation or cast failure so callers can retry or report it; any other
        /// exception shows an error and ends the process.
        /// </summary>
        private static bool CreateDeviceManager()
        {
            try
            {
                // Creates the COM class registered under the fixed CLSID; a failed activation
                // surfaces as COMException and an object of the wrong type as
                // InvalidCastException, and both are caught below.
                dsBusService = (DSBusService)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("1BB2CAF7-8881-4CE8-B16A-3CA37C7C6F33")));

                if(dsBusService == null)
                {
                    return false;
                }

                deviceManager = dsBusService.DeviceManager;
                networkDeviceManager = dsBusService.FileTransferManager;
                // Runs before the status check, so it is sent even when the transfer service is
                // stopped.
                networkDeviceManager.SetSharedFoldersToken(0);

                //Do not add favorites and start refreshing conrent for stopped Data Transfer service protocols
                if ((networkDeviceManager.ServiceStatus != EFTServiceStatus.efsStopped) && (networkDeviceManager.ServiceStatus != EFTServiceStatus.efsStoppedByLicense))
                {
                    // Only efsStopped and efsStoppedByLicense skip this block; efsStarted and
                    // efsFailedInit both go on to read parameters and refresh devices.
                    networkDeviceManager.GetParameters(out TFTParameters pParams);
                    if (Convert.ToBoolean(pParams.showNamespace))
                    {
                        ShellUtils.AddToFavorites(pParams.bsStorage);
                    }
                    networkDeviceManager.RefreshDevices();
                }
            }
            catch (COMException) {return false; }
            catch (InvalidCastException) 
            { 
                return false;
            }
            catch (Exception)
            {
                // Unexpected failures are fatal: the message box has no owner window and
                // Environment.Exit ends the process right after it closes.
                DTMessageBox.Show(null, 
                                    DTLocalization.GetString(4633),     //DAEMON Tools Lite cannot be launched
                                    "DAEMON Tools Lite",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                Environment.Exit(0);
                return false;
            }
            return true;
        }

        #region IDSAsyncResultHandler
        /// <summary>
        /// Progress reports are ignored and 0 is written every time, so the running action is not
        /// cancelled from here.
        /// </summary>
        public void OnActionProcess(int nPercent, out int pbIsCanceled)
        {
            pbIsCanceled = 0;
        }
        public void OnActionFinished(int nErrorCode)
        {
            // BeginInvoke queues the release on the UI dispatcher without waiting, so the COM
            // callback returns at once and the handler field is changed on the UI thread.
            Current.Dispatcher.BeginInvoke(new System.Threading.ThreadStart(delegate() 
            {
                // The null check stops a repeated finish callback, or one that arrives without
                // automount, from calling StopBlock twice.
                if (autoplayHandler != null)
                {
                    autoplayHandler.StopBlock();
                    autoplayHandler = null;
                }
            }));
        }
        #endregion //IDSAsyncResultHandle 

        /// <summary>
        /// On failure to recreate the managers the app shuts down and subscribers are not notified;
        /// on success the event lets them pick up the new static references.
        /// </summary>
        public static void OnServiceStopped()
        {
            //Re-create DeviceManager
            if (!CreateDeviceManager())
            {
                DTMessageBox.Show(Current.MainWindow,
                                    DTLocalization.GetString(8737),
                                    "Initialization Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                Current.Shutdown();
                return;
            }

            onServiceStoppedEvent();
        }
    }
}
