/*
 * Declares the COM interop surface for a device and file-transfer service. It holds a callback
 * interface for long-running actions, enums whose numeric values cross the boundary as integers,
 * and the file-transfer manager interface. It also holds the event-handler interfaces that managed
 * code implements and registers with that manager. Types marked TypeIdentifier are matched to
 * equivalent types by type library GUID and name, so their names and values must stay fixed.
 * Early-bound calls on ComImport interfaces go through vtable slots in declaration order, so
 * members must not be reordered, inserted or removed.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ElriNex
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// Implemented by BaseDSServiceApp and passed to ExecAutomount. The hex DispIds 0x60020000 and
    /// 0x60020001 equal 1610743808 and 1610743809, the numbering that the interfaces below write in
    /// decimal.
    /// </summary>
    [ComImport, Guid("0895902C-131B-4AA1-98B4-2A5B1CEA3EA6"), TypeIdentifier]
    public interface IDSAsyncResultHandler
    {
        /// <summary>
        /// BaseDSServiceApp writes 0 to pbIsCanceled on every progress call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020000)]
        void OnActionProcess([In] int nPercent, out int pbIsCanceled);
        /// <summary>
        /// Carries only an error code; BaseDSServiceApp queues its handling on the UI dispatcher
        /// instead of acting inside the callback.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020001)]
        void OnActionFinished([In] int nErrorCode);
    }

    /// <summary>
    /// Implicit values 0 and 1 are the integers seen on the native side.
    /// </summary>
    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.ECryptFormat")]
    public enum ECryptFormat
    {
        ecfTrueCrypt,
        ecfVeraCrypt
    }

    /// <summary>
    /// The explicit, non-contiguous values 1, 5 and 13 are the values passed across, so they cannot
    /// be renumbered or made sequential.
    /// </summary>
    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.EWritebleDiscType")]
    public enum EWritebleDiscType
    {
        enCDR = 1,
        enDVDR = 5,
        enBDR = 13
    }

    /// <summary>
    /// Success and progress events use 1 to 6; failures start at 100 and continue in hex, so 0x65
    /// is 101 and ebcCanceled, 0x6a, is 106. Delivered with an error code through
    /// OnBackupTaskLastStatusUpdated.
    /// </summary>
    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.EBackupTaskChangingEvent")]
    public enum EBackupTaskChangingEvent
    {
        ebcStarted = 1,
        ebcSuccessFinish = 2,
        ebcPercentChanges = 3,
        ebcOtherStatus = 4,
        ebcSuccessWithWarn = 5,
        ebcNeverFinished = 6,
        ebcFailedCantMount = 100,
        ebcFailedSourceUnreachable = 0x65,
        ebcFailedDestinationUnreachable = 0x66,
        ebcFailedNoFreeSpace = 0x67,
        ebcFailedBackupProcess = 0x68,
        ebcFailedInvalidPassword = 0x69,
        ebcCanceled = 0x6a
    }

    /// <summary>
    /// States numbered 0 to 4, delivered through OnBackupTaskCurrentStatusUpdated.
    /// </summary>
    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.EBackupTaskStatus")]
    public enum EBackupTaskStatus
    {
        ebtsStopped,
        ebtsWaiting,
        ebtsProcessing,
        ebtsIdle,
        ebtsWaitingForRemote
    }

    /// <summary>
    /// enNotDefined is -1 and the rest count up implicitly from 0, so enODD is 0 and enOther is 3.
    /// </summary>
    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.EDeviceType")]
    public enum EDeviceType
    {
        enNotDefined = -1,
        enODD,
        enHDD,
        enUSB,
        enOther
    }

    /// <summary>
    /// Values 0 to 3. BaseDSServiceApp treats efsStopped (1) and efsStoppedByLicense (3) as
    /// stopped, and still refreshes devices for efsStarted (0) and efsFailedInit (2).
    /// </summary>
    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.EFTServiceStatus")]
    public enum EFTServiceStatus
    {
        efsStarted,
        efsStopped,
        efsFailedInit,
        efsStoppedByLicense
    }

    /// <summary>
    /// enNone is 0, so a default-initialized value reads as enNone.
    /// </summary>
    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.EHDDFSType")]
    public enum EHDDFSType
    {
        enNone,
        enNTFS,
        enexFAT,
        enFAT
    }

    /// <summary>
    /// Passed with task and file progress subscriptions; the matching Remove calls take a
    /// subscriber type as well.
    /// </summary>
    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.ESubscriberType")]
    public enum ESubscriberType
    {
        estGUI,
        estTray
    }

    /// <summary>
    /// Obtained from the bus object's FileTransferManager property; it has no TypeIdentifier, so it
    /// is a plain ComImport interface bound by this IID.
    /// </summary>
    [ComImport]
    [Guid("84D77B83-E2A7-42B0-B382-640E30A96AD9")]
    public interface IDSFileTransferManager
    {
        /// <summary>
        /// Each read is a separate call into the COM object; CreateDeviceManager reads it twice in
        /// one condition.
        /// </summary>
        [DispId(1610743811)]
        EFTServiceStatus ServiceStatus
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1610743811)]
            get;
        }

        /// <summary>
        /// Start returns an EFTServiceStatus for the caller to inspect; the flags of both Start and
        /// Stop are ints, not bool.
        /// </summary>
        [DispId(1610743812)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        EFTServiceStatus Start([In] int bForceState);

        [DispId(1610743813)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Stop([In] int byLicense);

        /// <summary>
        /// Handlers cross as COM interface pointers, so the managed object passed in must implement
        /// the matching ComImport interface.
        /// </summary>
        [DispId(1610743818)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetDevicePermissionHandler([In] [MarshalAs(UnmanagedType.Interface)] IFileTransferDevicePermissionsHandler pEventHandler);

        [DispId(1610743819)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetDeviceEventsHandler([In] [MarshalAs(UnmanagedType.Interface)] IFileTransferDeviceEventsHandler pEventHandler);

        [DispId(1610743820)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetThumbnailHandler([In] [MarshalAs(UnmanagedType.Interface)] IFileTransferThumbnailHandler pThumbHandler);

        [DispId(1610743821)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetCategoriesEventsHandler([In] [MarshalAs(UnmanagedType.Interface)] IFileTransferCategoriesEventsHandler pEventHandler);

        [DispId(1610743822)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetBackupCreationEventsHandler([In] [MarshalAs(UnmanagedType.Interface)] IFileTransferBackupCreationEventsHandler pEventHandler);

        /// <summary>
        /// Backup execution, task progress and file progress use Add rather than Set; each Add has
        /// a Remove counterpart below that takes a handler of the same interface.
        /// </summary>
        [DispId(1610743824)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddBackupExecutionEventsHandler([In] [MarshalAs(UnmanagedType.Interface)] IFileTransferBackupExecutionEventsHandler pEventHandler);

        [DispId(1610743825)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetBackupManagingEventsHandler([In] [MarshalAs(UnmanagedType.Interface)] IFileTransferBackupTaskManagingEventsHandler pEventHandler);

        [DispId(1610743826)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetGeneralEventsHandler([In] [MarshalAs(UnmanagedType.Interface)] IFileTransferGeneralEventsHandler pEventHandler);

        [DispId(1610743827)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetBrowseEventsHandler([In] [MarshalAs(UnmanagedType.Interface)] IFileTransferBrowseEventsHandler pEventHandler);

        /// <summary>
        /// The subscriber type travels with the handler here, and RemoveTaskProgressEventHandler
        /// takes one too.
        /// </summary>
        [DispId(1610743829)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddTaskProgressEventHandler([In] [MarshalAs(UnmanagedType.Interface)] IFTTaskProgressEventsHandler pEventHandler, [In] ESubscriberType subscrType);

        [DispId(1610743830)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddFileProgressEventHandler([In] [MarshalAs(UnmanagedType.Interface)] IFTFileProgressEventsHandler pEventHandler, [In] ESubscriberType subscrType);

        [DispId(1610743831)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetFilePreciseProgressEventHandler([In] [MarshalAs(UnmanagedType.Interface)] IFTFilePreciseProgressEventsHandler pEventHandler);

        /// <summary>
        /// The Remove methods mirror the Set and Add methods above, one per handler interface.
        /// </summary>
        [DispId(1610743834)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveDevicePermissionHandler([In] [MarshalAs(UnmanagedType.Interface)] IFileTransferDevicePermissionsHandler pEventHandler);

        [DispId(1610743835)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveDeviceEventsHandler([In] [MarshalAs(UnmanagedType.Interface)] IFileTransferDeviceEventsHandler pEventHandler);

        [DispId(1610743836)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveThumbnailHandler([In] [MarshalAs(UnmanagedType.Interface)] IFileTransferThumbnailHandler pThumbHandler);

        [DispId(1610743837)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveCategoriesEventsHandler([In] [MarshalAs(UnmanagedType.Interface)] IFileTransferCategoriesEventsHandler pEventHandler);

        [DispId(1610743838)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveBackupCreationEventsHandler([In] [MarshalAs(UnmanagedType.Interface)] IFileTransferBackupCreationEventsHandler pEventHandler);

        [DispId(1610743840)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveBackupExecutionEventsHandler([In] [MarshalAs(UnmanagedType.Interface)] IFileTransferBackupExecutionEventsHandler pEventHandler);

        [DispId(1610743841)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveBackupManagingEventsHandler([In] [MarshalAs(UnmanagedType.Interface)] IFileTransferBackupTaskManagingEventsHandler pEventHandler);

        [DispId(1610743842)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveGeneralEventsHandler([In] [MarshalAs(UnmanagedType.Interface)] IFileTransferGeneralEventsHandler pEventHandler);

        [DispId(1610743843)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveBrowseEventsHandler([In] [MarshalAs(UnmanagedType.Interface)] IFileTransferBrowseEventsHandler pEventHandler);

        /// <summary>
        /// Unlike the Add calls, subscrType has no [In] attribute here; for a by-value enum that
        /// does not change how it is passed.
        /// </summary>
        [DispId(1610743845)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveTaskProgressEventHandler([In] [MarshalAs(UnmanagedType.Interface)] IFTTaskProgressEventsHandler pEventHandler, ESubscriberType subscrType);

        [DispId(1610743846)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveFileProgressEventHandler([In] [MarshalAs(UnmanagedType.Interface)] IFTFileProgressEventsHandler pEventHandler, ESubscriberType subscrType);

        [DispId(1610743847)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RemoveFilePreciseProgressEventHandler([In] [MarshalAs(UnmanagedType.Interface)] IFTFilePreciseProgressEventsHandler pEventHandler);

        /// <summary>
        /// Fills a TFTParameters struct through an out parameter; CreateDeviceManager reads its
        /// showNamespace and bsStorage fields.
        /// </summary>
        [DispId(1610743848)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetParameters(out TFTParameters pParameters);

        /// <summary>
        /// dwProcessId is an unsigned 32-bit value; CreateDeviceManager passes 0.
        /// </summary>
        [DispId(1610743850)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetSharedFoldersToken([In] uint dwProcessId);

        /// <summary>
        /// CreateDeviceManager calls this only when the service status is neither stopped value.
        /// </summary>
        [DispId(1610743851)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RefreshDevices();
    }
    /// <summary>
    /// Per-file progress registered through SetFilePreciseProgressEventHandler; each callback names
    /// the task by TTaskIdent and the file by a BSTR path.
    /// </summary>
    [ComImport]
    [Guid("FEF5FA2B-AA6C-4DF0-994E-210691A27312")]
    public interface IFTFilePreciseProgressEventsHandler
    {
        /// <summary>
        /// The sending and receiving updates report a formatted path, while the subscribe notice
        /// reports a plain Path.
        /// </summary>
        [DispId(1610743808)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnFileSendingUpdateProgress([In] TTaskIdent taskId, [In] [MarshalAs(UnmanagedType.BStr)] string FormattedPath, [In] int value);

        [DispId(1610743809)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnFileReceivingUpdateProgress([In] TTaskIdent taskId, [In] [MarshalAs(UnmanagedType.BStr)] string FormattedPath, [In] int value);

        [DispId(1610743810)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnFileSubscribedToProgress([In] TTaskIdent taskId, [In] [MarshalAs(UnmanagedType.BStr)] string Path, [In] int value);
    }
    /// <summary>
    /// Start and finish notices per file, registered through AddFileProgressEventHandler together
    /// with a subscriber type.
    /// </summary>
    [ComImport]
    [Guid("2232C263-71AD-444E-98F5-22186E449AEE")]
    public interface IFTFileProgressEventsHandler
    {
        [DispId(1610743808)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnFileSendingStarted([In] TTaskIdent taskId, [In] [MarshalAs(UnmanagedType.BStr)] string Path);

        /// <summary>
        /// Finish callbacks carry separate err and warn codes. Sending passes the file's TFSItem
        /// before and after; receiving passes the saved path and a formatted path.
        /// </summary>
        [DispId(1610743809)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnFileSendingFinished([In] TTaskIdent taskId, [In] int err, [In] int warn, [In] TFSItem oldItem, [In] TFSItem newItem);

        /// <summary>
        /// Receiving starts with both the target path and a tmpPath.
        /// </summary>
        [DispId(1610743810)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnFileReceivingStarted([In] TTaskIdent taskId, [In] [MarshalAs(UnmanagedType.BStr)] string Path, [In] [MarshalAs(UnmanagedType.BStr)] string tmpPath);

        [DispId(1610743811)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnFileReceivingFinished([In] TTaskIdent taskId, [In] int err, [In] int warn, [In] [MarshalAs(UnmanagedType.BStr)] string savedToPath, [In] [MarshalAs(UnmanagedType.BStr)] string FormattedPath);
    }
    /// <summary>
    /// Whole-task notices for sending and receiving, registered through
    /// AddTaskProgressEventHandler.
    /// </summary>
    [ComImport]
    [Guid("5F82AA3E-98CC-4EE1-B21E-7334DED2061A")]
    public interface IFTTaskProgressEventsHandler
    {
        [DispId(1610743808)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnPreparingSendingTask([In] TTaskIdent taskId, [In] [MarshalAs(UnmanagedType.BStr)] string devName);

        [DispId(1610743809)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnNonGalleryFilesSend([In] TTaskIdent taskId, [In] [MarshalAs(UnmanagedType.BStr)] string devName, [In] int fileCnt);

        [DispId(1610743810)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnSendingTaskStarted([In] TTaskIdent taskId, [In] [MarshalAs(UnmanagedType.BStr)] string devName, [In] int fileCnt);

        /// <summary>
        /// Progress arrives as a TTaskProgressInfo struct rather than a single number.
        /// </summary>
        [DispId(1610743811)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnSendingTaskProgress([In] TTaskIdent taskId, [In] TTaskProgressInfo progress);

        /// <summary>
        /// repeat and isInitiator are bool parameters without MarshalAs, so COM interop passes them
        /// as VARIANT_BOOL, unlike the int flags used elsewhere in this file.
        /// </summary>
        [DispId(1610743812)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnSendingTaskFinished([In] TTaskIdent taskId, [In] int err, [In] bool repeat, [In] bool isInitiator);

        [DispId(1610743813)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnReceivingTaskStarted([In] TTaskIdent taskId, [In] [MarshalAs(UnmanagedType.BStr)] string devName, [In] int fileCnt);

        [DispId(1610743814)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnReceivingTaskProgress([In] TTaskIdent taskId, [In] TTaskProgressInfo progress);

        /// <summary>
        /// Receiving finishes with only an error code, while sending also reports repeat and
        /// isInitiator.
        /// </summary>
        [DispId(1610743815)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnReceivingTaskFinished([In] TTaskIdent taskId, [In] int err);
    }
    /// <summary>
    /// Backup run notices, registered through AddBackupExecutionEventsHandler; the MIDL-style
    /// parameter names do not affect marshaling, only parameter order and types do.
    /// </summary>
    [ComImport]
    [Guid("9E52380F-DBEC-4798-8FEF-CF8BD8239940")]
    public interface IFileTransferBackupExecutionEventsHandler
    {
        [DispId(1610743808)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnBackupTaskStarted([In] TBackupTaskBaseInfo __MIDL__IFileTransferBackupExecutionEventsHandler0000);

        [DispId(1610743809)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnBackupTaskFinished([In] TBackupTaskBaseInfo __MIDL__IFileTransferBackupExecutionEventsHandler0001, [In] int err);

        /// <summary>
        /// Progress callbacks pair the task's base info with a TTaskProgressInfo, the same progress
        /// struct the task progress interface uses.
        /// </summary>
        [DispId(1610743810)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnSendingBackupProgress([In] TBackupTaskBaseInfo info, [In] TTaskProgressInfo progress);

        [DispId(1610743811)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnReceivingBackupProgress([In] TBackupTaskBaseInfo info, [In] TTaskProgressInfo progress);
    }
    /// <summary>
    /// Changes to the backup task list and its statuses, registered through
    /// SetBackupManagingEventsHandler.
    /// </summary>
    [ComImport]
    [Guid("491ABFE4-FBF0-4AEC-A8D7-17940459D7A7")]
    public interface IFileTransferBackupTaskManagingEventsHandler
    {
        [DispId(1610743808)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnBackupTaskRemoved([In] TBackupTaskBaseInfo info);

        /// <summary>
        /// Only the add notice carries the full TBackupTaskInfo; the other callbacks pass
        /// TBackupTaskBaseInfo.
        /// </summary>
        [DispId(1610743809)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnBackupTaskAdded([In] TBackupTaskInfo task);

        /// <summary>
        /// Current status uses EBackupTaskStatus, while the last-status notice below uses
        /// EBackupTaskChangingEvent plus an error code.
        /// </summary>
        [DispId(1610743810)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnBackupTaskCurrentStatusUpdated([In] TBackupTaskBaseInfo info, [In] EBackupTaskStatus status);

        [DispId(1610743811)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnBackupTaskLastStatusUpdated([In] TBackupTaskBaseInfo __MIDL__IFileTransferBackupTaskManagingEventsHandler0000, [In] EBackupTaskChangingEvent status, [In] int err);

        [DispId(1610743812)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnBackupTaskLastBackupTimeUpdated([In] TBackupTaskBaseInfo __MIDL__IFileTransferBackupTaskManagingEventsHandler0001, [In] uint time);

        /// <summary>
        /// Reports the end of a removal with only an error code and no task info.
        /// </summary>
        [DispId(1610743813)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnBackupTasksRemoveFinished([In] int err);
    }
}
