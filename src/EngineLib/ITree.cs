namespace EngineLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// File tree of a data project, made by the engine's CreateFilesTree. Its nodes are INode
    /// objects held in INodeList lists; the root list stands for the disc itself and Label is the
    /// disc label.
    /// </summary>
    [Guid("E4532478-373E-41AC-B462-2393F69E6552")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface ITree
    {
        string Label { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetRootNodeList([MarshalAs(UnmanagedType.Interface)] out INodeList ppNodeList);
        /// <summary>
        /// Creates an empty folder node in pNodeList; the caller names it afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddNodeAsFolder([In, MarshalAs(UnmanagedType.Interface)] INodeList pNodeList, [MarshalAs(UnmanagedType.Interface)] out INode ppNode);
        /// <summary>
        /// Creates an empty file node in pNodeList; the caller sets its name, source and size.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddNodeAsFile([In, MarshalAs(UnmanagedType.Interface)] INodeList pNodeList, [MarshalAs(UnmanagedType.Interface)] out INode ppNode);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DeleteNode([In, MarshalAs(UnmanagedType.Interface)] INode pNode);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DeleteAll();
        /// <summary>
        /// Removes only the nodes imported from an existing disc or image; nodes the user added
        /// stay.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void DeleteAllImported();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void MoveNode([In, MarshalAs(UnmanagedType.Interface)] INode pNode, [In, MarshalAs(UnmanagedType.Interface)] INodeList pTargetNodeList);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SortTree();
        /// <summary>
        /// nBootIdx is the boot entry index, the one INode.IsBoot reports.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetBootImage([In] int nBootIdx, [In, MarshalAs(UnmanagedType.Interface)] INode pNode);
        /// <summary>
        /// ppNode comes back null when the tree has no boot image at that index.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetBootImage([In] int nBootIdx, [MarshalAs(UnmanagedType.Interface)] out INode ppNode);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetBootParameters([In] TEmulationType emulationType, [In] ushort nLoadSegment, [In] ushort nSectorsCount);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetBootParameters(out TEmulationType pEmulationType, out ushort pnLoadSegment, out ushort pnSectorsCount);
    }
}
