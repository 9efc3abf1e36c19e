namespace ElriNex
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Callback interface the service invokes when a received file is to be opened.
    /// </summary>
    [TypeIdentifier]
    [Guid("5CD4735D-C163-43FA-A12D-341ADF500DFE")]
    [ComImport]
    public interface IFileTransferGeneralEventsHandler
    {
        /// <summary>
        /// fileToOpen is the part received so far, which differs from originalFilePath.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020000)]
        void OnOpenPartiallyDownloadedFile([In] TTaskIdent tId, [In, MarshalAs(UnmanagedType.BStr)] string fileToOpen, [In, MarshalAs(UnmanagedType.BStr)] string originalFilePath);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020001)]
        void OnOpenFile([In] TTaskIdent tId, [In, MarshalAs(UnmanagedType.BStr)] string fileUri, [In, MarshalAs(UnmanagedType.BStr)] string originalFilePath);
    }
}
