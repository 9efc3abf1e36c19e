namespace ElriNex
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Callback interface the service invokes when a device asks for access or its access levels
    /// change; the levels are plain ints, one for browsing and one for transfer.
    /// </summary>
    [TypeIdentifier]
    [Guid("3686A02A-094F-4752-A1F5-E9A2E5AC9272")]
    [ComImport]
    public interface IFileTransferDevicePermissionsHandler
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020000)]
        void OnAuthDeviceAdded([In, MarshalAs(UnmanagedType.BStr)] string devId, [In, MarshalAs(UnmanagedType.BStr)] string devName, [In] int browseAccessLevel, [In] int transferAccessLevel);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020001)]
        void OnAuthDeviceUpdated([In, MarshalAs(UnmanagedType.BStr)] string devId, [In, MarshalAs(UnmanagedType.BStr)] string devName, [In] int browseAccLevel, [In] int transferAccLevel);
    }
}
