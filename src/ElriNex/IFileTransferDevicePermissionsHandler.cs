// The service's type library is not in the sources: this interface's GUID, its DispIds and the
// order of its members are unknown. The Guid below was freshly generated only so that the
// attribute has a value; the members are the ones FileTransferHelper implements, in the order of
// the program's mirror interface (IFileTransferDevicePermissionsEvents), numbered from 0x60020000.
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
