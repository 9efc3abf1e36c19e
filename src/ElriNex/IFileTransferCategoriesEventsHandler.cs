namespace ElriNex
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Callback interface the service invokes while it requests the content categories of a device.
    /// </summary>
    [TypeIdentifier]
    [Guid("B65FE5D5-7F21-4638-B0CA-0BDDABA7652B")]
    [ComImport]
    public interface IFileTransferCategoriesEventsHandler
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020000)]
        void OnCategoriesRequestStarted([In, MarshalAs(UnmanagedType.BStr)] string devId);

        /// <summary>
        /// Called once for each category between the start and finish calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020001)]
        void OnCategoryFound([In, MarshalAs(UnmanagedType.BStr)] string devId, [In] TFSCategory cat);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020002)]
        void OnCategoriesRequestFinished([In, MarshalAs(UnmanagedType.BStr)] string devId, [In, MarshalAs(UnmanagedType.BStr)] string devName, [In] int err);
    }
}
