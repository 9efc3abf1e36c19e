/*
 * Describes one file or folder entry: name, path, relative path with file name, formatted path,
 * the ulong Lmd and Size values, and IsFolder held as an int.
 */
namespace ElriNex
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.TFSItem"), StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct TFSItem
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string Name;
        [MarshalAs(UnmanagedType.BStr)]
        public string Path;
        [MarshalAs(UnmanagedType.BStr)]
        public string RelPathWithFileName;
        [MarshalAs(UnmanagedType.BStr)]
        public string FormattedPath;
        public ulong Lmd;
        public ulong Size;
        public int IsFolder;
    }
}
