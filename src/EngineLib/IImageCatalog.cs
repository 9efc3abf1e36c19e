namespace EngineLib {
	using System;
	using System.Windows.Forms;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

    /// <summary>
    /// IImageCatalog Interface
    /// 
    /// Provides access to images catalog.
    /// </summary>
    [
        ComImport,
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
        Guid("EF770E6B-DC8D-478B-8013-87214291EEB5")
    ]
    public interface IImageCatalog {
		/// <summary>
        /// Gets the root folder of images catalog.
        /// </summary>
        /// <param name="ppTreeItems">Tree root.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void GetRootFolder(
                           [Out, MarshalAs(UnmanagedType.Interface)] out ITreeItems ppTreeItems);

        /// <summary>
        /// Adds a Tree node to the collection
        /// </summary>
        /// <param name="ppTreeItem">Tree node to add.</param>
        [
            MethodImpl(MethodImplOptions.InternalCall)
        ]
        void AddItem(
                     [MarshalAs(UnmanagedType.Interface)] ref ITreeItem ppTreeItem);
    };
}
