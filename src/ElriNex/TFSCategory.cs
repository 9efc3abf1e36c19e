/*
 * Describes one file-system category across COM: path, name, formatted and readable forms of the
 * path, an int type and a structure string, all BSTRs except type.
 */
namespace ElriNex
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.TFSCategory"), StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct TFSCategory
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bsPath;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsName;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsFormattedPath;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsReadablePath;
        public int type;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsStructure;
    }
}
