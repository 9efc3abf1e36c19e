/*
 * Carries a full backup task description across COM: the base ids nested first, then name,
 * destination and source strings, schedule and timing values, last and current status with a
 * percentage, several int options and a connected-device string.
 */
namespace ElriNex
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 8), TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.TBackupTaskInfo")]
    public struct TBackupTaskInfo
    {
        /// <summary>
        /// Nested by value, so its three BSTR fields take the start of this struct's sequential
        /// layout.
        /// </summary>
        public TBackupTaskBaseInfo baseInfo;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsName;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsDestination;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsSource;
        public ulong creationTime;
        public ulong every;
        public int days;
        public int dailyAt;
        public ulong lastSuccTimeBackup;
        public ulong lastTryTimeBackup;
        public EBackupTaskChangingEvent lastStatus;
        public int lastStatusErr;
        public EBackupTaskStatus currStatus;
        public int currPercentage;
        public int bDeleteOnSync;
        public int bOverrideOnSync;
        public int ifCharging;
        public int isDoNotResendWhenDeleted;
        public int isDoNotShowNotificationOnPc;
        public int isStartAfterSave;
        public int devType;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsConnDeviceInfo;
    }
}
