/*
 * Declares a COM interface over a native list of tree nodes, read by count and index or searched
 * by name, with one call that returns totals for the whole list.
 */
namespace EngineLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    [Guid("A8317200-5236-43FB-A08A-393EE66790CA")]
    [TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface INodeList
    {
        /// <summary>
        /// Count is a method with an out parameter here, not a property as in IOSesList.
        /// </summary>
        [DispId(0x60020000), MethodImpl(MethodImplOptions.InternalCall)]
        void Count(out int pnCount);
        [DispId(0x60020001), MethodImpl(MethodImplOptions.InternalCall)]
        void GetItem([In] int nIndex, [MarshalAs(UnmanagedType.Interface)] out INode ppNode);
        /// <summary>
        /// Sizes are 64-bit, while the file and folder counts come back as unsigned 32-bit
        /// integers.
        /// </summary>
        [DispId(0x60020003), MethodImpl(MethodImplOptions.InternalCall)]
        void GetFullSize(out long pnSize, out long pnImportedSize, out uint pdwFilesCount, out uint pdwFoldersCount);
        [DispId(0x60020004), MethodImpl(MethodImplOptions.InternalCall)]
        void FindNode([In, MarshalAs(UnmanagedType.BStr)] string bsNodeName, [MarshalAs(UnmanagedType.Interface)] out INode ppNode);
        [DispId(0x60020005), MethodImpl(MethodImplOptions.InternalCall)]
        void FindFileNode([In, MarshalAs(UnmanagedType.BStr)] string bsNodeName, [MarshalAs(UnmanagedType.Interface)] out INode ppNode);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020006)]
        void FindFolderNode([In, MarshalAs(UnmanagedType.BStr)] string bsNodeName, [MarshalAs(UnmanagedType.Interface)] out INode ppNode);
    }
}
