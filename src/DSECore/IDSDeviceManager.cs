namespace DSECore
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using ElriNex;

    /// <summary>
    /// The bus service's manager of virtual devices, got from DSBusService.DeviceManager. The
    /// long actions return their progress and result through an IDSAsyncResultHandler.
    /// </summary>
    [ComImport]
    [Guid("580CFC91-0BA7-413F-97A5-235DCE8CB119")]
    public interface IDSDeviceManager
    {
        /// <summary>
        /// Number of devices; GetDevice takes indexes from 0 to DevicesCount - 1.
        /// </summary>
        [DispId(0x60020000)]
        int DevicesCount
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x60020000)]
            get;
        }

        [DispId(0x60020001)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        TDevice GetDevice([In] int nIndex);

        /// <summary>
        /// Mounts again the images that are set to be mounted at start. The end is reported through
        /// OnActionFinished.
        /// </summary>
        [DispId(0x60020002)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ExecAutomount([In] [MarshalAs(UnmanagedType.Interface)] IDSAsyncResultHandler pHandler);

        /// <summary>
        /// Creates a RAM disk of nSizeMB megabytes, formatted with fsType unless it is enNone.
        /// bsAdvancedParams holds the further mounting parameters as a saved map string.
        /// </summary>
        [DispId(0x60020003)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void MountRAM([In] int nSizeMB, [In] EHDDFSType fsType, [In] [MarshalAs(UnmanagedType.BStr)] string bsAdvancedParams, [In] [MarshalAs(UnmanagedType.Interface)] IDSAsyncResultHandler pHandler);

        /// <summary>
        /// Creates a virtual writable disc drive that writes into the image at bsImagePath, with a
        /// blank disc of the given type. The caller passes empty strings and 0 for bsParam2,
        /// nParam3 and bsParam6.
        /// </summary>
        [DispId(0x60020004)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CreateWritebleODDDevice([In] [MarshalAs(UnmanagedType.BStr)] string bsImagePath, [In] [MarshalAs(UnmanagedType.BStr)] string bsParam2, [In] int nParam3, [In] [MarshalAs(UnmanagedType.Interface)] IDSAsyncResultHandler pHandler, [In] EWritebleDiscType discType, [In] [MarshalAs(UnmanagedType.BStr)] string bsParam6);
    }
}
