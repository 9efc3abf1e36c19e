namespace ElriNex
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// COM callback interface for long actions; the DispIds must match the type library.
    /// </summary>
    [ComImport, Guid("0895902C-131B-4AA1-98B4-2A5B1CEA3EA6"), TypeIdentifier]
    public interface IDSAsyncResultHandler
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020000)]
        void OnActionProcess([In] int nPercent, out int pbIsCanceled);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020001)]
        void OnActionFinished([In] int nErrorCode);
    }

    /// <summary>
    /// The TypeIdentifier scope and name tie these local enums to the type library; their values
    /// must match it exactly.
    /// </summary>
    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.ECryptFormat")]
    public enum ECryptFormat
    {
        ecfTrueCrypt,
        ecfVeraCrypt
    }

    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.EWritebleDiscType")]
    public enum EWritebleDiscType
    {
        /// <summary>
        /// The values are sparse, so they cannot serve as indexes.
        /// </summary>
        enCDR = 1,
        enDVDR = 5,
        enBDR = 13
    }

    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.EBackupTaskChangingEvent")]
    public enum EBackupTaskChangingEvent
    {
        ebcStarted = 1,
        ebcSuccessFinish = 2,
        ebcPercentChanges = 3,
        ebcOtherStatus = 4,
        ebcSuccessWithWarn = 5,
        ebcNeverFinished = 6,
        /// <summary>
        /// Failure codes start at 100 (0x64) and go up by one, so 0x65 is 101.
        /// </summary>
        ebcFailedCantMount = 100,
        ebcFailedSourceUnreachable = 0x65,
        ebcFailedDestinationUnreachable = 0x66,
        ebcFailedNoFreeSpace = 0x67,
        ebcFailedBackupProcess = 0x68,
        ebcFailedInvalidPassword = 0x69,
        ebcCanceled = 0x6a
    }

    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.EBackupTaskStatus")]
    public enum EBackupTaskStatus
    {
        ebtsStopped,
        ebtsWaiting,
        ebtsProcessing,
        ebtsIdle,
        ebtsWaitingForRemote
    }

    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.EDeviceType")]
    public enum EDeviceType
    {
        /// <summary>
        /// -1 marks a device type that is not set; the real types count up from 0.
        /// </summary>
        enNotDefined = -1,
        enODD,
        enHDD,
        enUSB,
        enOther
    }

    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.EFTServiceStatus")]
    public enum EFTServiceStatus
    {
        efsStarted,
        efsStopped,
        efsFailedInit,
        efsStoppedByLicense
    }

    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.EHDDFSType")]
    public enum EHDDFSType
    {
        enNone,
        enNTFS,
        enexFAT,
        enFAT
    }

    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.ESubscriberType")]
    public enum ESubscriberType
    {
        estGUI,
        estTray
    }
}
