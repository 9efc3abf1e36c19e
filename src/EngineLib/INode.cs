/*
 * Declares a COM interface for one entry in a native file tree: its name, source, size, type and
 * status flags, its size totals, related node lists and a boot query. Movement through the tree
 * goes through the INodeList objects returned by GetNodeList and GetParentNodeList.
 */
namespace EngineLib
{
    using System;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    [Guid("D51197CE-6D1A-4447-8250-94E282000961")]
    [ComImport, TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface INode
    {
        /// <summary>
        /// DispId values matter only for IDispatch late binding; since this interface is
        /// IUnknown-based, calls go by vtable slot, with each property's getter and setter taking
        /// consecutive slots in declaration order.
        /// </summary>
        [DispId(0x60020000)]
        string Name { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020000)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020000)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(0x60020005)]
        string NodeSource { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020005)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020005)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// Size has only a setter; the size is read through GetSize, which also returns the
        /// imported size.
        /// </summary>
        [DispId(0x60020009)]
        long Size { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020009)] set; }
        [DispId(0x6002000b)]
        ImageType type { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000b)] get; }
        /// <summary>
        /// bool properties with no MarshalAs default to VARIANT_BOOL in COM interop, unlike the
        /// int-valued indicators elsewhere in these interfaces.
        /// </summary>
        [DispId(0x6002000c)]
        bool PickedUp { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000c)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000c)] [param: In] set; }
        [DispId(0x6002000e)]
        bool Burnt { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000e)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000e)] [param: In] set; }
        [DispId(0x60020010)]
        bool Imported { [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020010)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020010)] [param: In] set; }

        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020016)]
        void GetSize(out long pnSize, out long pnImportedSize);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020017)]
        void GetParentNodeList([MarshalAs(UnmanagedType.Interface)] out INodeList ppNodeList);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020019)]
        void GetNodeList([MarshalAs(UnmanagedType.Interface)] out INodeList ppNodeList);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002001a)]
        void IsBoot(out int pnBootIdx, out int pbIsBoot);
    }
}
