/*
 * Describes a network device passed to IFileTransferDeviceEventsHandler: id, name and IP as BSTRs,
 * then int port and type, and favorite and online states held as ints.
 */
namespace ElriNex
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack=8), TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.TNetworkDevice")]
    public struct TNetworkDevice
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bsId;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsName;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsIp;
        public int port;
        public int type;
        public int bIsFavorite;
        public int bIsOnline;
    }
}
