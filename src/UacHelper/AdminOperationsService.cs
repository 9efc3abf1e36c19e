using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using DotNetCommon.Enums;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using EngineLib;
using JalraLia.NET.Common.WCF;
using UacHelper.SharedClasses;

namespace UacHelper
{
    /// <summary>
    /// Carries out the operations that need administrator rights in the process it runs in: in
    /// the elevated helper behind the pipe, or in the program itself when that is elevated.
    /// Engine work goes through DaemonEngine; progress of engine work is passed on to Callback, to
    /// which this object is handed as the engine's log handler. Partitioning goes through
    /// diskpart, formatting through WMI, mount points through kernel32, services through the
    /// service control manager, and shell registration and file associations through the registry.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession,
                     ConcurrencyMode = ConcurrencyMode.Multiple,
                     UseSynchronizationContext = false)]
    public class AdminOperationsService : BaseInterProcessCommunicationServiceWCF, IAdminRequiredOperations, IMediaProcessLogHandler, IProgressEvents
    {
        /// <summary>
        /// Engine used by the operations; set by whoever creates the service before any operation
        /// runs.
        /// </summary>
        public static IDaemonProEngine DaemonEngine;

        /// <summary>
        /// COM class of the background bus service, as the program creates it.
        /// </summary>
        private const string BusServiceClsid = "{1BB2CAF7-8881-4CE8-B16A-3CA37C7C6F33}";

        /// <summary>
        /// COM class of the shell extensions; its key tells whether they are registered.
        /// </summary>
        private const string ShellExtensionsClsid = "{C06369D6-E77D-4626-9656-1256312BD576}";

        private static readonly TimeSpan ServiceStopTimeout = TimeSpan.FromSeconds(30);

        private int _maxStages;
        private int _currentStage;

        /// <summary>
        /// Receiver of progress, results and questions. Behind the pipe it is the caller's callback
        /// channel, taken when the session's instance is created; in-process the caller sets it.
        /// </summary>
        public IWriteUsbProgressCallback Callback { get; set; }

        public AdminOperationsService()
        {
            if (OperationContext.Current != null)
            {
                Callback = OperationContext.Current.GetCallbackChannel<IWriteUsbProgressCallback>();
            }
        }

        #region Bus service

        /// <summary>
        /// Starts the bus service, switching it to automatic start first when it is disabled. The
        /// service is the one the bus COM class names as its local service. Nothing happens when it
        /// is not registered.
        /// </summary>
        public void InstallBusService()
        {
            var serviceName = GetBusServiceName();
            if (serviceName == null)
            {
                return;
            }
            var manager = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);
            if (manager == IntPtr.Zero)
            {
                return;
            }
            try
            {
                var service = OpenService(manager, serviceName, SERVICE_ALL_ACCESS);
                if (service == IntPtr.Zero)
                {
                    return;
                }
                try
                {
                    using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + serviceName, false))
                    {
                        if (key != null && Convert.ToInt32(key.GetValue("Start", SERVICE_AUTO_START)) == SERVICE_DISABLED)
                        {
                            ChangeServiceConfig(service, SERVICE_NO_CHANGE, SERVICE_AUTO_START, SERVICE_NO_CHANGE,
                                null, null, IntPtr.Zero, null, null, null, null);
                        }
                    }
                    StartService(service, 0, null);
                }
                finally
                {
                    CloseServiceHandle(service);
                }
            }
            finally
            {
                CloseServiceHandle(manager);
            }
        }

        /// <summary>
        /// Removes the bus drivers and the bus service itself, so the next installation starts
        /// clean. reboot is set when something could not be stopped and is only removed at restart.
        /// </summary>
        public void CleanAll(ref bool reboot)
        {
            CleanBUSDrivers(ref reboot);
            var serviceName = GetBusServiceName();
            if (serviceName != null && StopAndDeleteService(serviceName))
            {
                reboot = true;
            }
        }

        /// <summary>
        /// Stops and removes the drivers the bus service depends on (the kernel and file system
        /// drivers in its DependOnService list). reboot is set when one of them could not be stopped
        /// and is only removed at restart.
        /// </summary>
        public void CleanBUSDrivers(ref bool reboot)
        {
            var serviceName = GetBusServiceName();
            if (serviceName == null)
            {
                return;
            }
            string[] dependencies;
            using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + serviceName, false))
            {
                dependencies = key != null ? key.GetValue("DependOnService") as string[] : null;
            }
            if (dependencies == null)
            {
                return;
            }
            foreach (var dependency in dependencies)
            {
                int type;
                using (var key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + dependency, false))
                {
                    type = key != null ? Convert.ToInt32(key.GetValue("Type", 0)) : 0;
                }
                if ((type & (SERVICE_KERNEL_DRIVER | SERVICE_FILE_SYSTEM_DRIVER)) != 0 && StopAndDeleteService(dependency))
                {
                    reboot = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// Runs the engine's initialization, which tells whether administrator rights and a restart
        /// are needed.
        /// </summary>
        public void Initialization(IntPtr WndHandle, ref int adminRequired, ref int rebootRequired)
        {
            int needAdmin;
            int needReboot;
            DaemonEngine.Initialization(WndHandle, out needAdmin, out needReboot);
            adminRequired = needAdmin;
            rebootRequired = needReboot;
        }

        #region Disks

        /// <summary>
        /// Empties the disk and gives it a new partition table: GPT for mbrType 2 (PartitionScheme.GPT),
        /// MBR otherwise. Returns 0 on success, 4 when diskpart may not run, 1 otherwise.
        /// </summary>
        public int CreateMBR(string physicalDeviceName, string driveLetter, int mbrType, ulong diskSize)
        {
            var diskNumber = GetDiskNumber(physicalDeviceName);
            if (diskNumber < 0)
            {
                return 1;
            }
            return RunDiskPart(new[]
            {
                "select disk " + diskNumber,
                "clean",
                mbrType == (int)PartitionScheme.GPT ? "convert gpt" : "convert mbr"
            });
        }

        /// <summary>
        /// Empties the disk and makes one primary partition over it, formatted with fileSystem,
        /// labelled, marked active for an MBR table and given driveLetter again. When the disk holds
        /// more than one partition (removable disks can since Windows 10 of 2017), the user is asked
        /// first. Returns 0 on success, 2 when the drive letter did not come back (the device must be
        /// reconnected), 3 when the user declined, 4 when diskpart may not run, 1 otherwise.
        /// </summary>
        public int CreatePartition(string physicalDeviceName, string driveLetter, string label, bool isWindows,
            string partitionScheme, string bootType, string fileSystem, ulong diskSize)
        {
            var diskNumber = GetDiskNumber(physicalDeviceName);
            if (diskNumber < 0)
            {
                return 1;
            }
            if (GetPartitionCount(physicalDeviceName) > 1 &&
                !AskUserConfirmation(WriteFlashResult.WFR_ABORT_OP_CONFIRM_IN_POST2017))
            {
                return 3;
            }
            var isGpt = partitionScheme == "GPT";
            var letter = driveLetter.Substring(0, 1);
            var commands = new List<string>
            {
                "select disk " + diskNumber,
                "clean",
                isGpt ? "convert gpt" : "convert mbr",
                "create partition primary",
                "format fs=" + fileSystem.ToLowerInvariant() +
                    (string.IsNullOrEmpty(label) ? "" : " label=\"" + label + "\"") + " quick"
            };
            if (!isGpt)
            {
                commands.Add("active");
            }
            commands.Add("assign letter=" + letter);
            var result = RunDiskPart(commands);
            if (result == 0 && !Directory.Exists(letter + ":\\"))
            {
                return 2;
            }
            return result;
        }

        /// <summary>
        /// Marks the partition of the drive active, so BIOS boots from it. Returns 0 on success.
        /// </summary>
        public int SetMarkerOfBootablePartition(string driveLetter)
        {
            return RunDiskPart(new[]
            {
                "select volume " + driveLetter.Substring(0, 1),
                "active"
            });
        }

        /// <summary>
        /// Formats the volume of the drive through WMI (Win32_Volume.Format). A clusterSize of 0
        /// leaves the file system's default.
        /// </summary>
        public WriteFlashResult FormatDrive(string driveLetter, string fsType, string label, int quickFormat, int clusterSize)
        {
            var letter = driveLetter.Substring(0, 1) + ":";
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Volume WHERE DriveLetter = '" + letter + "'"))
                {
                    foreach (ManagementObject volume in searcher.Get())
                    {
                        using (volume)
                        {
                            var inParams = volume.GetMethodParameters("Format");
                            inParams["FileSystem"] = fsType;
                            inParams["QuickFormat"] = quickFormat != 0;
                            inParams["Label"] = label;
                            if (clusterSize > 0)
                            {
                                inParams["ClusterSize"] = (uint)clusterSize;
                            }
                            var outParams = volume.InvokeMethod("Format", inParams, null);
                            return ToWriteFlashResult(Convert.ToUInt32(outParams["ReturnValue"]));
                        }
                    }
                }
            }
            catch (ManagementException)
            {
                return WriteFlashResult.wfrError;
            }
            catch (COMException)
            {
                return WriteFlashResult.wfrError;
            }
            return WriteFlashResult.wfrMediaNotFound;
        }

        /// <summary>
        /// Mounts the volume (a name such as \\?\Volume{...}\) at the mount point (a drive root or
        /// an empty folder).
        /// </summary>
        public GenericUacOperationResult AddMountPoint(string volumeName, string mountPoint)
        {
            return SetVolumeMountPoint(WithTrailingBackslash(mountPoint), WithTrailingBackslash(volumeName))
                ? GenericUacOperationResult.Ok
                : GenericUacOperationResult.Failed;
        }

        public GenericUacOperationResult DeleteMountPoint(string mountPoint)
        {
            return DeleteVolumeMountPoint(WithTrailingBackslash(mountPoint))
                ? GenericUacOperationResult.Ok
                : GenericUacOperationResult.Failed;
        }

        #endregion

        #region Shell

        /// <summary>
        /// Registers or unregisters the shell extensions with regsvr32. The library is the one the
        /// shell extension class is registered with, so this works only while that registration
        /// exists; false otherwise or when regsvr32 fails.
        /// </summary>
        public bool RegisterShellExtensions(bool bRegister)
        {
            string libraryPath;
            using (var key = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + ShellExtensionsClsid + @"\InprocServer32", false))
            {
                libraryPath = key != null ? key.GetValue(null) as string : null;
            }
            if (string.IsNullOrEmpty(libraryPath) || !File.Exists(libraryPath))
            {
                return false;
            }
            var arguments = (bRegister ? "/s \"" : "/s /u \"") + libraryPath + "\"";
            return RunProcess("regsvr32.exe", arguments) == 0;
        }

        /// <summary>
        /// Points each extension at its file type in the machine-wide classes, or removes the
        /// association where it points there, then tells the shell that associations changed.
        /// </summary>
        public bool SetFileAssociations(List<ImageExtensionBase> listImageExtensions)
        {
            try
            {
                using (var classes = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes", true))
                {
                    foreach (var imageExtension in listImageExtensions)
                    {
                        if (imageExtension.IsAssociated)
                        {
                            using (var key = classes.CreateSubKey(imageExtension.Extension))
                            {
                                key.SetValue(null, imageExtension.ProgId);
                            }
                        }
                        else
                        {
                            using (var key = classes.OpenSubKey(imageExtension.Extension, true))
                            {
                                if (key != null && string.Equals(key.GetValue(null) as string, imageExtension.ProgId, StringComparison.OrdinalIgnoreCase))
                                {
                                    key.DeleteValue("", false);
                                }
                            }
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
            RefreshDesktop.Refresh();
            return true;
        }

        #endregion

        #region USB through the engine

        /// <summary>
        /// Has the engine make the drive bootable from the image. Progress goes to Callback. False
        /// when the engine refuses the call.
        /// </summary>
        public bool CreateBootableFlash(string imagePath, string drive, string password, BootableImageOS os,
            int isUEFI, int OSIndex, int async)
        {
            try
            {
                var mediaManager = DaemonEngine.GetMediaManager();
                mediaManager.CreateBootableFlash(imagePath, drive, password, os, isUEFI, OSIndex, this, this, async);
                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }

        /// <summary>
        /// Has the engine save the whole USB drive to an image file. Progress and the result go to
        /// Callback; a call the engine refuses is reported as finished with its error code.
        /// </summary>
        public void USBGrabImage(string discLetter, string fileName, bool async)
        {
            try
            {
                var mediaManager = DaemonEngine.GetMediaManager();
                IGrabParameters grabParameters;
                mediaManager.CreateGrabParameters(out grabParameters);
                grabParameters.SetDevice(new UsbInfo(new DriveInfo(discLetter.Substring(0, 1))));
                grabParameters.SetOutputFileName(fileName);
                grabParameters.SetLogHandler(this);
                grabParameters.SetAsynchronous(Convert.ToInt32(async));
                mediaManager.GrabImage(grabParameters);
            }
            catch (COMException ex)
            {
                OnFinish(ex.ErrorCode);
            }
        }

        /// <summary>
        /// Has the engine write the image onto the USB drive as it is. Progress and the result go to
        /// Callback; a call the engine refuses is reported as finished with its error code.
        /// </summary>
        public void USBWriteImage(string discLetter, string fileName, string password, bool async)
        {
            try
            {
                var mediaManager = DaemonEngine.GetMediaManager();
                IBurnParameters burnParameters;
                mediaManager.CreateBurnParameters(out burnParameters);
                burnParameters.SetDevice(new UsbInfo(new DriveInfo(discLetter.Substring(0, 1))));
                burnParameters.SetImageFileName(fileName);
                burnParameters.SetImagePassword(password);
                burnParameters.SetLogHandler(this);
                burnParameters.SetAsynchronous(Convert.ToInt32(async));
                mediaManager.BurnImage(burnParameters);
            }
            catch (COMException ex)
            {
                OnFinish(ex.ErrorCode);
            }
        }

        #endregion

        #region Engine log handler

        public void OnBurnMessage(string Message, TMediaProcessLogMessageType MessageType)
        {
            InvokeCallback(callback => callback.OnBurnMessage(Message, MessageType));
        }

        public void OnSetProgress(double nPercent)
        {
            InvokeCallback(callback => callback.OnSetProgress(nPercent));
        }

        /// <summary>
        /// The callback has no buffer display.
        /// </summary>
        public void OnSetBuferStatus(int nPercent)
        {
        }

        /// <summary>
        /// The callback shows no message boxes.
        /// </summary>
        public void OnMessageBox(string Message, int MessageType)
        {
        }

        public void GetIsCanceled(out int pbIsCanceled)
        {
            var isCanceled = 0;
            InvokeCallback(callback => isCanceled = callback.GetIsCanceled());
            pbIsCanceled = isCanceled;
        }

        public void OnFinish(int hrResult)
        {
            InvokeCallback(callback => callback.OnFinish(hrResult));
        }

        public void SetMaxStages(int nMaxStages)
        {
            _maxStages = nMaxStages;
            InvokeCallback(callback => callback.SetMaxStages(nMaxStages));
        }

        public void SetCurrentStage(int nStage)
        {
            _currentStage = nStage;
            InvokeCallback(callback => callback.SetCurrentStage(nStage));
        }

        public void GetMaxStages(out int pnMaxStages)
        {
            pnMaxStages = _maxStages;
        }

        public void GetCurrentStage(out int pnStage)
        {
            pnStage = _currentStage;
        }

        /// <summary>
        /// The callback cannot ask for text, so the request is answered with empty text and 0.
        /// </summary>
        public void OnMessageEdit(string Caption, string Label, out string Text, int TextSize, string ImageFile, int IsPassword, out int bRet)
        {
            Text = "";
            bRet = 0;
        }

        public void OnSetLogEvent(string bsLogEvent)
        {
            InvokeCallback(callback => callback.OnSetLogEvent(bsLogEvent));
        }

        public void OnProgress(long nCurrentSector, long nTotalPos)
        {
            InvokeCallback(callback => callback.OnProgress(nCurrentSector, nTotalPos));
        }

        public void OnCheckCancel(out int pbIsCanceled)
        {
            GetIsCanceled(out pbIsCanceled);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Asks the user through Callback; false when there is no one to ask.
        /// </summary>
        private bool AskUserConfirmation(WriteFlashResult question)
        {
            var confirmed = false;
            InvokeCallback(callback => confirmed = callback.AskUserConfirmation(question));
            return confirmed;
        }

        /// <summary>
        /// Calls Callback in the synchronization context handed in by the caller; does nothing while
        /// there is no callback.
        /// </summary>
        private void InvokeCallback(Action<IWriteUsbProgressCallback> call)
        {
            var callback = Callback;
            if (callback != null)
            {
                ExecuteInSynchronizationContext(() => call(callback));
            }
        }

        /// <summary>
        /// Service the bus COM class runs in, from its AppID's LocalService; null when not found.
        /// </summary>
        private static string GetBusServiceName()
        {
            string appId;
            using (var key = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + BusServiceClsid, false))
            {
                appId = key != null ? key.GetValue("AppID") as string : null;
            }
            if (appId == null)
            {
                return null;
            }
            using (var key = Registry.ClassesRoot.OpenSubKey(@"AppID\" + appId, false))
            {
                return key != null ? key.GetValue("LocalService") as string : null;
            }
        }

        /// <summary>
        /// Stops the service and marks it for deletion. Returns true when it was still running
        /// afterwards, so it goes away only at restart.
        /// </summary>
        private static bool StopAndDeleteService(string serviceName)
        {
            var manager = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);
            if (manager == IntPtr.Zero)
            {
                return false;
            }
            try
            {
                var service = OpenService(manager, serviceName, SERVICE_ALL_ACCESS);
                if (service == IntPtr.Zero)
                {
                    return false;
                }
                try
                {
                    var status = new SERVICE_STATUS();
                    if (QueryServiceStatus(service, ref status) && status.dwCurrentState != SERVICE_STOPPED)
                    {
                        ControlService(service, SERVICE_CONTROL_STOP, ref status);
                        var stopwatch = Stopwatch.StartNew();
                        while (QueryServiceStatus(service, ref status) && status.dwCurrentState != SERVICE_STOPPED &&
                               stopwatch.Elapsed < ServiceStopTimeout)
                        {
                            Thread.Sleep(250);
                        }
                    }
                    DeleteService(service);
                    return QueryServiceStatus(service, ref status) && status.dwCurrentState != SERVICE_STOPPED;
                }
                finally
                {
                    CloseServiceHandle(service);
                }
            }
            finally
            {
                CloseServiceHandle(manager);
            }
        }

        /// <summary>
        /// Number at the end of a name such as \\.\PHYSICALDRIVE2; -1 when there is none.
        /// </summary>
        private static int GetDiskNumber(string physicalDeviceName)
        {
            if (string.IsNullOrEmpty(physicalDeviceName))
            {
                return -1;
            }
            var start = physicalDeviceName.Length;
            while (start > 0 && char.IsDigit(physicalDeviceName[start - 1]))
            {
                start--;
            }
            return start < physicalDeviceName.Length ? int.Parse(physicalDeviceName.Substring(start)) : -1;
        }

        /// <summary>
        /// Partitions WMI counts on the disk; 0 when it cannot tell.
        /// </summary>
        private static int GetPartitionCount(string physicalDeviceName)
        {
            try
            {
                var query = "SELECT Partitions FROM Win32_DiskDrive WHERE DeviceID = '" + physicalDeviceName.Replace("\\", "\\\\") + "'";
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    foreach (ManagementObject disk in searcher.Get())
                    {
                        using (disk)
                        {
                            return Convert.ToInt32(disk["Partitions"]);
                        }
                    }
                }
            }
            catch (ManagementException)
            {
            }
            catch (COMException)
            {
            }
            return 0;
        }

        /// <summary>
        /// Runs the commands as a diskpart script. Returns 0 on success, 4 when diskpart may not be
        /// started and 1 when it fails.
        /// </summary>
        private static int RunDiskPart(IEnumerable<string> commands)
        {
            var scriptPath = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(scriptPath, commands, Encoding.ASCII);
                var exitCode = RunProcess("diskpart.exe", "/s \"" + scriptPath + "\"");
                return exitCode < 0 ? 4 : exitCode == 0 ? 0 : 1;
            }
            finally
            {
                File.Delete(scriptPath);
            }
        }

        /// <summary>
        /// Runs a system tool without a window and waits for it. Returns its exit code, or -1 when
        /// it cannot be started.
        /// </summary>
        private static int RunProcess(string fileName, string arguments)
        {
            var startInfo = new ProcessStartInfo(Path.Combine(Environment.SystemDirectory, fileName), arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true
            };
            try
            {
                using (var process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                    return process.ExitCode;
                }
            }
            catch (Win32Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Return values of Win32_Volume.Format: 0 success, 1 unsupported file system, 2
        /// incompatible media, 6 write protected, 7 volume lock failed, 11 no media, 14 volume not
        /// mounted; the rest are failures.
        /// </summary>
        private static WriteFlashResult ToWriteFlashResult(uint formatResult)
        {
            switch (formatResult)
            {
                case 0:
                    return WriteFlashResult.wfrSuccessful;
                case 1:
                    return WriteFlashResult.wfrFileSystemNotSupported;
                case 6:
                case 7:
                    return WriteFlashResult.wfrDeviceLocked;
                case 2:
                case 11:
                case 14:
                    return WriteFlashResult.wfrMediaNotFound;
                default:
                    return WriteFlashResult.wfrError;
            }
        }

        private static string WithTrailingBackslash(string path)
        {
            return path.EndsWith("\\") ? path : path + "\\";
        }

        #endregion

        #region Native

        private const uint SC_MANAGER_ALL_ACCESS = 0xF003F;
        private const uint SERVICE_ALL_ACCESS = 0xF01FF;
        private const uint SERVICE_NO_CHANGE = 0xFFFFFFFF;
        private const int SERVICE_AUTO_START = 2;
        private const int SERVICE_DISABLED = 4;
        private const int SERVICE_KERNEL_DRIVER = 0x1;
        private const int SERVICE_FILE_SYSTEM_DRIVER = 0x2;
        private const uint SERVICE_CONTROL_STOP = 0x1;
        private const uint SERVICE_STOPPED = 0x1;

        [StructLayout(LayoutKind.Sequential)]
        private struct SERVICE_STATUS
        {
            public uint dwServiceType;
            public uint dwCurrentState;
            public uint dwControlsAccepted;
            public uint dwWin32ExitCode;
            public uint dwServiceSpecificExitCode;
            public uint dwCheckPoint;
            public uint dwWaitHint;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SetVolumeMountPoint(string lpszVolumeMountPoint, string lpszVolumeName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool DeleteVolumeMountPoint(string lpszVolumeMountPoint);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, uint dwDesiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, uint dwDesiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ChangeServiceConfig(IntPtr hService, uint dwServiceType, uint dwStartType, uint dwErrorControl,
            string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId, string lpDependencies,
            string lpServiceStartName, string lpPassword, string lpDisplayName);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool StartService(IntPtr hService, int dwNumServiceArgs, string[] lpServiceArgVectors);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool ControlService(IntPtr hService, uint dwControl, ref SERVICE_STATUS lpServiceStatus);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool QueryServiceStatus(IntPtr hService, ref SERVICE_STATUS lpServiceStatus);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DeleteService(IntPtr hService);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool CloseServiceHandle(IntPtr hSCObject);

        #endregion
    }
}
