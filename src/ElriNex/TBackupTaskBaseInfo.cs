/*
 * Holds a backup task's own id and its destination and source device ids as BSTRs in sequential
 * layout.
 */
namespace ElriNex
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.TBackupTaskBaseInfo"), StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct TBackupTaskBaseInfo
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bsId;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsDestDevId;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsSourceDevId;
    }
}
