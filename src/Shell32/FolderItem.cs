/*
 * Declares the dispatch interface for one item in a shell folder, exposing a readable and writable
 * Name, a read-only Path, and InvokeVerb to run a command on the item.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace Shell32 {
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [DefaultMember("Name")]
    [Guid("FAC32C80-CBE4-11CE-8350-444553540000")]
    public interface FolderItem {
        /// <summary>
        /// DispId 0 makes Name the default value of the dispatch object, in line with
        /// DefaultMember.
        /// </summary>
        [DispId(0)]
        string Name {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [DispId(0)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [DispId(0x60020004)]
        string Path {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [DispId(0x60020004)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        /// <summary>
        /// UnmanagedType.Struct marshals the object argument as a VARIANT, and the Optional
        /// attribute lets callers leave the verb out.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(0x60020010)]
        void InvokeVerb([Optional][In][MarshalAs(UnmanagedType.Struct)] object vVerb);
    }
}
