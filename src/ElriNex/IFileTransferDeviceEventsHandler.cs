/*
 * Declares a COM-imported interface of five void notifications about network devices: removal by
 * id, addition or discovery with a TNetworkDevice, a failed search as an int code, and an update
 * by id.
 */
namespace ElriNex
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [TypeIdentifier]
    [Guid("2D05A9D8-92A4-4733-89FD-6DBBB9DF6F7F")]
    [ComImport]
    public interface IFileTransferDeviceEventsHandler
    {
        /// <summary>
        /// Members have no managed body (InternalCall) and are matched by DispId, so those numbers
        /// must stay as they are for dispatch callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020000)]
        void OnDeviceRemoved([In, MarshalAs(UnmanagedType.BStr)] string id);

        [DispId(0x60020001)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnDeviceAdded([In] TNetworkDevice device);

        [DispId(0x60020002)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnDeviceFound([In] TNetworkDevice device);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020003)]
        void OnDeviceNotFound([In] int err);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020004)]
        void OnDeviceUpdated([In, MarshalAs(UnmanagedType.BStr)] string devId,
            [In, MarshalAs(UnmanagedType.BStr)] string devName, [In] bool isFavorite, [In] bool isOnline);
    }
}
