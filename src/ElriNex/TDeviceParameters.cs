/*
 * Describes changes to apply to a device, mostly as an int bSet field followed by its value: DVD
 * region, drive letter, mount folder, attachment, vendor, model and revision strings, autoplay,
 * work after eject and an XML path.
 */
namespace ElriNex
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.TDeviceParameters")]
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct TDeviceParameters
    {
        public int bSetDvdRegion;
        public int nDvdRegion;
        public int bSetLetter;
        /// <summary>
        /// A signed byte, so the letter is one 8-bit character; sequential layout pads three bytes
        /// after it before the int bSetMountFolder.
        /// </summary>
        public sbyte cLetter;
        public int bSetMountFolder;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsMountFolder;
        public int bSetAttachment;
        [MarshalAs(UnmanagedType.BStr)]
        public string sAttchedDeviceId;
        public int bVirtualDevicePriority;
        public int bSetMVR;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsVendor;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsModel;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsRevision;
        public int bSetAutoplay;
        public int bAutoplayNotification;
        public int bSetWorkAfterEject;
        public int bWorkAfterEject;
        public int bSetXML;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsPathXML;
    }
}
