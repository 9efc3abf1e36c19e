namespace EngineLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// A folder of the image catalog, such as the root from IImageCatalog.GetRootFolder.
    /// </summary>
    [Guid("9EDB8251-7DD7-4C29-AF15-E95FA6518F97")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface ITreeItems
    {
        /// <summary>
        /// Finds the item whose field of the given kind equals bsValue; ppTreeItem is null when
        /// there is none.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void FindItem([In, MarshalAs(UnmanagedType.BStr)] string bsValue, [In] FieldType fieldType, [MarshalAs(UnmanagedType.Interface)] out ITreeItem ppTreeItem);
        /// <summary>
        /// Gives a name based on bsName that no item of this folder has yet.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetUniqueName([In, MarshalAs(UnmanagedType.BStr)] string bsName, [MarshalAs(UnmanagedType.BStr)] out string pbsUniqueName);
    }
}
