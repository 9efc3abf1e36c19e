namespace DSECore
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using ElriNex;

    /// <summary>
    /// The background bus service, a COM server. Made with
    /// Activator.CreateInstance(Marshal.GetTypeFromCLSID(...)) on its class id and cast to this
    /// interface; it hands out the device manager and the file transfer manager.
    /// </summary>
    [ComImport]
    [Guid("B15C2C14-0BE0-421A-88D8-EB53C5D63491")]
    public interface DSBusService
    {
        [DispId(0x60020000)]
        IDSDeviceManager DeviceManager
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x60020000)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(0x60020001)]
        IDSFileTransferManager FileTransferManager
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(0x60020001)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Creates a virtual hard disk image (VHD, or a TrueCrypt/VeraCrypt container when
        /// bCrypted is set) as described by the structure. Progress and the result come through
        /// pHandler. Every caller passes 0 for nFlags.
        /// </summary>
        [DispId(0x60020002)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CreateHDDImage([In] TCreateHDDImage imageParams, [In] int nFlags, [In] [MarshalAs(UnmanagedType.Interface)] IDSAsyncResultHandler pHandler);
    }
}
