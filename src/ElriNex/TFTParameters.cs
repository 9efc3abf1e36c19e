/*
 * Holds the settings exchanged over COM for file transfer: device name, storage, an int port,
 * showNamespace as an int, and the bsDevicesAuth, interface and shared folders strings.
 */
namespace ElriNex
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.TFTParameters"), StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct TFTParameters
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bsDevName;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsStorage;
        public int port;
        public int showNamespace;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsDevicesAuth;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsInterface;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsSharedFolders;
    }
}
