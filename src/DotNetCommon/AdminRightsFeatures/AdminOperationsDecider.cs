/*
 * Routes a fixed set of disk, driver and shell-registration operations to one of two places:
 * straight into an in-process AdminOperationsService when IsExecuteInternally is set, or otherwise
 * across a duplex named-pipe WCF channel to a separate helper process. Each public method follows
 * the same path: start the helper with StartWCFService, confirm it with Ping, make the call
 * through PipeProxy, and fall back to a default result or an error box when a step fails. The pipe
 * factory depends on CallbackInstance, so replacing the callback rebuilds the factory and drops
 * the current proxy. The install and clean operations, and Initialization, send a shutdown command
 * to the helper once their call returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using JalraLia.NET.Common.AdminRightsFeatures;
using JalraLia.NET.Common.Interfaces;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using JalraLia.NET.Common.WCF;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards;
using EngineLib;
using UacHelper;
using UacHelper.SharedClasses;

namespace DotNetCommon.AdminRightsFeatures
{
    /// <summary>
    /// Fills in the helper name, mutex, pipe name and launch verb that the base decider works with,
    /// and adds the typed operations on top of it.
    /// </summary>
    public class AdminOperationsDecider : BaseAdminOperationsDecider<IAdminRequiredOperations, AdminOperationsService>, IInterProcessCommunicationServiceWCF
    {
        #region Parameters

        /// <summary>
        /// Executable name handed to the base class for the helper process that serves the pipe.
        /// </summary>
        protected override string HelperApplicationName
        {
            get
            {
                return "DTLiteHelper.exe";
            }
        }

        /// <summary>
        /// Mutex name that the base class works with for the helper; it is kept separate from the
        /// pipe name.
        /// </summary>
        protected override string HelperApplicationMutex
        {
            get
            {
                return "DT10UACMutex";
            }
        }

        /// <summary>
        /// Used twice in the endpoint address built by RecreateFactory, so any change here must
        /// match the helper's listening address.
        /// </summary>
        protected override string PipeName
        {
            get
            {
                return "DT10UACPipe";
            }
        }

        /// <summary>
        /// "runas" is the Windows shell verb that asks for the started process to run elevated.
        /// </summary>
        protected override string RunVerb
        {
            get
            {
                return "runas";
            }
        }

        /// <summary>
        /// Receiver for calls that come back over the duplex channel; it is never null when read.
        /// </summary>
        public IWriteUsbProgressCallback CallbackInstance
        {
            get
            {
                // The first read with nothing assigned creates a CallbackHandlerDummy and keeps
                // it, so later reads return that same object.
                return _callbackInstance ?? (_callbackInstance = new CallbackHandlerDummy());
            }
            set
            {                
                // The order matters: the field is stored first, so RecreateFactory reads the new
                // value through the getter when it builds the factory.
                _callbackInstance = value;
                // operationsService is set in the constructor, so in practice this is skipped only
                // if the setter runs before construction finishes.
                if ( operationsService != null )
                    operationsService.Callback = value;
                // A DuplexChannelFactory is bound to a single callback object, so a new callback
                // needs a new factory.
                RecreateFactory();
            }
        }

        #endregion

        /// <summary>
        /// Builds the in-process service even when operations will go over the pipe, because
        /// IsExecuteInternally chooses between the two paths on every call.
        /// </summary>
        public AdminOperationsDecider()
        {
            operationsService = new AdminOperationsService();
			// A static assignment, so every AdminOperationsService uses the same engine, and a
			// later decider overwrites it.
			AdminOperationsService.DaemonEngine = EngineHelper.DaemonEngine;
            // Captures the context of the constructing thread into a static shared by all
            // instances; on a thread without a context, SynchronizationContext.Current is null.
            BaseInterProcessCommunicationServiceWCF.SynchronizationContext = SynchronizationContext.Current;
        }

        #region Public methods

        // Creating channel factory
        public override void RecreateFactory()
        {
            // Every WCF timeout is set to ten minutes, so a long pipe call has to run past that
            // before WCF raises TimeoutException, which several methods below catch.
            var binding = new System.ServiceModel.NetNamedPipeBinding();
            binding.SendTimeout = TimeSpan.FromMinutes(10);
            binding.CloseTimeout = TimeSpan.FromMinutes(10);
            binding.OpenTimeout = TimeSpan.FromMinutes(10);
            binding.ReceiveTimeout = TimeSpan.FromMinutes(10);
            try
            {
                pipeFactory = new DuplexChannelFactory<IAdminRequiredOperations>(
                    CallbackInstance,
                    binding,
                    new EndpointAddress("net.pipe://localhost/" + PipeName + "/" + PipeName));
            }
            catch (Exception)
            {
                // If construction throws, the factory is left null instead of holding one built
                // from an earlier callback.
                pipeFactory = null;
            }
            // Clears the proxy so the next use goes through the new factory and not a channel from
            // the old one.
            PipeProxy = null;
        }

        /// <summary>
        /// Best effort: every exception, including any from an unusable proxy, is swallowed, so
        /// callers can always send it after an operation.
        /// </summary>
        public void SendShutdownCommand()
        {
            try
            {
                // This uses the pipeProxy field and not the PipeProxy property that the operations
                // use.
                if (!IsExecuteInternally)
                {
                    pipeProxy.SendShutdownCommand();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns true only when the helper both starts and answers Ping; unlike the operation
        /// methods, it shows no message.
        /// </summary>
        public bool StartWCFServiceManualy()
        {
            if (StartWCFService())
            {
                if (Ping())
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Has no return value: a helper that cannot be started gives no feedback here, and a
        /// failed ping shows an error box.
        /// </summary>
        public void InstallBusService()
        {
            if (IsExecuteInternally)
            {
                operationsService.InstallBusService();
                return;
            }
            if (StartWCFService())
            {
                if (Ping())
                {
                    try
                    {
                        PipeProxy.InstallBusService();
                    }
                    catch (TimeoutException)
                    {
                        // Only a timeout is caught; any other exception from the call leaves the
                        // method before the shutdown command is sent.
                        DTMessageBox.Show(Application.Current.MainWindow,
                                    DTLocalization.GetString(8737),
                                    "Initialization Error",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                    }
                    // Sent even after a timeout, so the helper is told to stop in both cases.
                    SendShutdownCommand();
                }
                else
                {
                    // Localized message 6527 is formatted with two arguments; the same call
                    // repeats in every method that reports a failed ping.
                    DTMessageBox.Show(string.Format(DTLocalization.GetString(6527), "UAC", "DAEMON Tools Lite"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// reboot comes back false unless the service or the helper sets it; start failure, ping
        /// failure and timeout all leave it false, and this method shows no message.
        /// </summary>
        public void CleanAll(out bool reboot)
        {
            // An out parameter has to be assigned before it can be passed by ref to either path.
            reboot = false;
            if (IsExecuteInternally)
            {
                operationsService.CleanAll(ref reboot);
                return;
            }
            if (StartWCFService())
            {
                if (Ping())
                {
                    try
                    {
                        // A timeout is swallowed, so reboot keeps whatever value it held before
                        // the call.
                        PipeProxy.CleanAll(ref reboot);
                    }
                    catch (TimeoutException)
                    {
                    }
                    // Sent after any completed or timed-out call, as in InstallBusService.
                    SendShutdownCommand();
                }
            }
        }

        /// <summary>
        /// Same pattern as CleanAll: reboot stays false on start failure, ping failure or timeout,
        /// and no message is shown.
        /// </summary>
        public void CleanBUSDrivers(out bool reboot)
        {
            reboot = false;
            if (IsExecuteInternally)
            {
                operationsService.CleanBUSDrivers(ref reboot);
                return;
            }
            if (StartWCFService())
            {
                if (Ping())
                {
                    try
                    {
                        PipeProxy.CleanBUSDrivers(ref reboot);
                    }
                    catch (TimeoutException)
                    {
                    }
                    SendShutdownCommand();
                }
            }
        }

        /// <summary>
        /// Returns true once either path has run; both outputs start at 0 and stay 0 when the
        /// helper cannot be reached, and in that case the method returns false.
        /// </summary>
        public bool Initialization(IntPtr WndHandle, out int adminRequired, out int rebootRequired)
        {
            adminRequired = 0;
            rebootRequired = 0;
            if (IsExecuteInternally)
            {
                operationsService.Initialization(WndHandle, ref adminRequired, ref rebootRequired);
                return true;
            }
            if (StartWCFService())
            {
                if (Ping())
                {
                    // There is no catch here, so a timeout or channel exception reaches the
                    // caller, and the shutdown command is then skipped.
                    PipeProxy.Initialization(WndHandle, ref adminRequired, ref rebootRequired);
                    SendShutdownCommand();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Result codes: 1 is the default and stays in place after a failed ping; 4 means the
        /// helper could not be started; any other value comes from the service.
        /// </summary>
        public int CreateMBR(string physicalDeviceName, string driveLetter, int mbrType, ulong diskSize)
        {
            var result = 1;
            if (IsExecuteInternally)
            {
                result = operationsService.CreateMBR(physicalDeviceName, driveLetter, mbrType, diskSize);
            }
            else
            {
                if (StartWCFService())
                {
                    if (Ping())
                    {
                        result = PipeProxy.CreateMBR(physicalDeviceName, driveLetter, mbrType, diskSize);
                    }
                    else
                    {
                        DTMessageBox.Show(string.Format(DTLocalization.GetString(6527), "UAC", "DAEMON Tools Lite"),
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }
                else
                {
                    // Start failure gets its own code, different from the ping-failure default of
                    // 1.
                    result = 4;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same result codes as CreateMBR: 1 for a failed ping or any exception, and 4 for
        /// start failure.
        /// </summary>
        public int CreatePartition(string physicalDeviceName, string driveLetter, string label, bool isWindows,
            string partitionScheme,
            string bootType, string fileSystem, ulong diskSize)
        {
            var result = 1;
            if (IsExecuteInternally)
            {
                result = operationsService.CreatePartition(physicalDeviceName, driveLetter, label, isWindows,
                    partitionScheme, bootType,
                    fileSystem, diskSize);
            }
            else
            {
                if (StartWCFService())
                {
                    if (Ping())
                    {
                        // Catches every exception, including timeouts, so a failed remote call
                        // returns the default 1 and never throws.
                        try
                        {
                            result = PipeProxy.CreatePartition(physicalDeviceName, driveLetter, label, isWindows,
                                partitionScheme, bootType,
                                fileSystem, diskSize);
                        }
                        catch (TimeoutException)
                        {
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        DTMessageBox.Show(string.Format(DTLocalization.GetString(6527), "UAC", "DAEMON Tools Lite"),
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }
                else
                {
                    // Same start-failure code as CreateMBR.
                    result = 4;
                }
            }
            return result;
        }

        /// <summary>
        /// The codes here differ from CreateMBR: the default is 0, start failure gives 1, and a
        /// failed ping returns 0 after the message.
        /// </summary>
        public int SetMarkerOfBootablePartition(string driveLetter)
        {
            var result = 0;
            if (IsExecuteInternally)
            {
                result = operationsService.SetMarkerOfBootablePartition(driveLetter);
            }
            else
            {
                if (StartWCFService())
                {
                    if (Ping())
                    {
                        result = PipeProxy.SetMarkerOfBootablePartition(driveLetter);
                    }
                    else
                    {
                        DTMessageBox.Show(string.Format(DTLocalization.GetString(6527), "UAC", "DAEMON Tools Lite"),
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }
                else
                {
                    // The only path in this method that returns 1 without consulting the service.
                    result = 1;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns false on start failure and on ping failure; only ping failure shows a message.
        /// </summary>
        public bool RegisterShellExtensions(bool bRegister)
        {
            var result = false;
            if (IsExecuteInternally)
            {
                result = operationsService.RegisterShellExtensions(bRegister);
            }
            else
            {
                if (StartWCFService())
                {
                    if (Ping())
                    {
                        result = PipeProxy.RegisterShellExtensions(bRegister);
                    }
                    else
                    {
                        DTMessageBox.Show(string.Format(DTLocalization.GetString(6527), "UAC", "DAEMON Tools Lite"),
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns false whenever the helper cannot be reached; listImageExtensions must not be
        /// null on the pipe path, since ToList is called on it.
        /// </summary>
        public bool SetFileAssociations(List<ImageExtensionBase> listImageExtensions)
        {
            var result = false;
            if (IsExecuteInternally)
            {
                result = operationsService.SetFileAssociations(listImageExtensions);
            }
            else
            {
                if (StartWCFService())
                {
                    if (Ping())
                    {
                        // ToList builds a new List from the input, and that new list is what goes
                        // to the proxy.
                        result = PipeProxy.SetFileAssociations(listImageExtensions.ToList());
                    }
                    else
                    {
                        DTMessageBox.Show(string.Format(DTLocalization.GetString(6527), "UAC", "DAEMON Tools Lite"),
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The default is ErrorFailed and stays after a failed ping; start failure maps to
        /// ErrorUACPress so callers can tell the two apart.
        /// </summary>
        public WriteFlashResult FormatDrive(string driveLetter, string fsType, string label, int quickFormat, int clusterSize)
        {
            var result = WriteFlashResult.ErrorFailed;
            if (IsExecuteInternally)
            {
                result = operationsService.FormatDrive(driveLetter, fsType, label, quickFormat, clusterSize);
            }
            else
            {
                if (StartWCFService())
                {
                    if (Ping())
                    {
                        result = PipeProxy.FormatDrive(driveLetter, fsType, label, quickFormat, clusterSize);
                    }
                    else
                    {
                        DTMessageBox.Show(string.Format(DTLocalization.GetString(6527), "UAC", "DAEMON Tools Lite"),
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }
                else
                {
                    // For example, if StartWCFService returns false, the caller gets ErrorUACPress
                    // and sees no message box.
                    result = WriteFlashResult.ErrorUACPress;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns false for start failure, for ping failure and for a false result from the
        /// service; the async argument is passed through unchanged.
        /// </summary>
        public bool CreateBootableFlash(string imagePath, string drive, string password, BootableImageOS os,
            int isUEFI, int OSIndex, int async)
        {
            var result = false;
            if (IsExecuteInternally)
            {
                result = operationsService.CreateBootableFlash(imagePath, drive, password, os, isUEFI, OSIndex, async);
            }
            else
            {
                if (StartWCFService())
                {
                    if (Ping())
                    {
                        result = PipeProxy.CreateBootableFlash(imagePath, drive, password, os, isUEFI, OSIndex, async);
                    }
                    else
                    {
                        DTMessageBox.Show(string.Format(DTLocalization.GetString(6527), "UAC", "DAEMON Tools Lite"),
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns nothing, so callers cannot tell whether the helper was reached; unlike the clean
        /// methods, no shutdown command is sent afterwards.
        /// </summary>
        public void USBGrabImage(string discLetter, string fileName, bool async)
        {
            if (IsExecuteInternally)
            {
                operationsService.USBGrabImage(discLetter, fileName, async);
                return;
            }
            // If StartWCFService returns false, the method ends silently with no message.
            if (StartWCFService())
            {
                if (Ping())
                {
                    PipeProxy.USBGrabImage(discLetter, fileName, async);
                    return;
                }

                DTMessageBox.Show(string.Format(DTLocalization.GetString(6527), "UAC", "DAEMON Tools Lite"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same flow as USBGrabImage, with the password passed through; no shutdown command follows
        /// the call.
        /// </summary>
        public void USBWriteImage(string discLetter, string fileName, string password, bool async)
        {
            if (IsExecuteInternally)
            {
                operationsService.USBWriteImage(discLetter, fileName, password, async);
                return;
            }
            if (StartWCFService())
            {
                if (Ping())
                {
                    PipeProxy.USBWriteImage(discLetter, fileName, password, async);
                    return;
                }

                DTMessageBox.Show(string.Format(DTLocalization.GetString(6527), "UAC", "DAEMON Tools Lite"),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// Starts at Ok; a failed ping reports UserCanceled after the message, as does a start
        /// failure.
        /// </summary>
        public GenericUacOperationResult AddMountPoint(string volumeName, string mountPoint)
        {
            // Ok is only the starting value; each path below either overwrites it or sets
            // UserCanceled.
            GenericUacOperationResult result = GenericUacOperationResult.Ok;
            if (IsExecuteInternally)
            {
                result = operationsService.AddMountPoint(volumeName, mountPoint);
            }
            else
            {
                if (StartWCFService())
                {
                    if (Ping())
                    {
                        result = PipeProxy.AddMountPoint(volumeName, mountPoint);
                    }
                    else
                    {
                        // The result is set before the modal message box is shown, so it is
                        // already decided when the box closes.
                        result = GenericUacOperationResult.UserCanceled;
                        DTMessageBox.Show(string.Format(DTLocalization.GetString(6527), "UAC", "DAEMON Tools Lite"),
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                }
                else
                {
                    result = GenericUacOperationResult.UserCanceled;
                }
            }
            return result;
        }
        /// <summary>
        /// Same result rules as AddMountPoint: a failed ping or a start failure returns
        /// UserCanceled.
        /// </summary>
        public GenericUacOperationResult DeleteMountPoint(string mountPoint)
        {
            // Starts at Ok and follows the AddMountPoint flow, showing the message only after a
            // failed ping.
            GenericUacOperationResult result = GenericUacOperationResult.Ok;
            if (IsExecuteInternally)
            {
                result = operationsService.DeleteMountPoint(mountPoint);
            }
            else
            {
                if (StartWCFService())
                {
                    if (Ping())
                    {
                        result = PipeProxy.DeleteMountPoint(mountPoint);
                    }
                    else
                    {
                        result = GenericUacOperationResult.UserCanceled;
                        DTMessageBox.Show(string.Format(DTLocalization.GetString(6527), "UAC", "DAEMON Tools Lite"),
                             MessageBoxButton.OK,
                             MessageBoxImage.Error);
                    }
                }
                else
                {
                    result = GenericUacOperationResult.UserCanceled;
                }
            }
            return result;
        }

        #endregion

    }
}
