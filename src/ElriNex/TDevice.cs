/*
 * Describes one device as exchanged over COM: id, name and type strings, paths, mount folder,
 * volume and media labels, interface, an emulation type, and int fields for DVD region, autoplay,
 * writability, iSCSI, work after eject, encryption and virtual priority, plus an XML path.
 */
namespace ElriNex
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.TDevice")]
    public struct TDevice
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bsId;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsName;
        /// <summary>
        /// edDeviceType is an enum and bsDeviceType a separate string; nothing in this struct keeps
        /// the two consistent.
        /// </summary>
        public EDeviceType edDeviceType;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsDeviceType;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsDevicePath;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsSource;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsMountedFolder;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsVolumeName;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsMediaLabel;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsInterface;
        public TDeviceEmulationType emulationType;
        public int bIsAdvancedDevice;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsAttachedId;
        public int bVirtualDevPriority;
        public int nDvdRegion;
        public int bAutoplayNotification;
        public int bIsWritable;
        public int bIsiSCSI;
        public int bWorkAfterEject;
        public int bIsCrypted;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsPathXML;
    }
}
