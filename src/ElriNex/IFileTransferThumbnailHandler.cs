namespace ElriNex
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Callback interface the service invokes when a thumbnail of a remote file has been fetched.
    /// </summary>
    [TypeIdentifier]
    [Guid("62DD1C2F-E4A6-4068-B1EE-4A0471F7D27C")]
    [ComImport]
    public interface IFileTransferThumbnailHandler
    {
        /// <summary>
        /// thumbnailPath is meaningful only when err reports success.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020000)]
        void OnThumbnailGot([In, MarshalAs(UnmanagedType.BStr)] string devId, [In, MarshalAs(UnmanagedType.BStr)] string forFileUri, [In, MarshalAs(UnmanagedType.BStr)] string thumbnailPath, [In] int err);
    }
}
