/*
 * Declares a COM callback interface, imported by its GUID, that the service calls at each step of
 * setting up a backup for a device. Because of ComImport, the declaration order of the methods
 * must match the COM interface's slot order, and the DispIds here rise with it from 0x60020000.
 */
namespace ElriNex
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Callback interface the service invokes while a backup task is being set up; each step has a
    /// started and a finished call keyed by the device id.
    /// </summary>
    [TypeIdentifier]
    [Guid("6AF54A94-12FC-4552-9D08-7DE13F0D0053")]
    [ComImport]
    public interface IFileTransferBackupCreationEventsHandler
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020000)]
        void OnBackupCreationInitStarted([In, MarshalAs(UnmanagedType.BStr)] string devId);

        /// <summary>
        /// Strings are marshalled as BSTRs, and err reports the outcome of the step as an int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020001)]
        void OnBackupCreationInitFinished([In, MarshalAs(UnmanagedType.BStr)] string devId, [In, MarshalAs(UnmanagedType.BStr)] string devName, [In] int err);

        /// <summary>
        /// The category list arrives in the same call as its error code.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020002)]
        void OnBackupCategoriesGot([In, MarshalAs(UnmanagedType.BStr)] string devId, [In] TFTCategoriesList catList, [In] int err);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020003)]
        void OnBackupTaskCreationStarted([In, MarshalAs(UnmanagedType.BStr)] string devId, [In, MarshalAs(UnmanagedType.BStr)] string devName);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020004)]
        void OnBackupTaskCreationFinished([In, MarshalAs(UnmanagedType.BStr)] string devId, [In] int err);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020005)]
        void OnRequestFoldersStarted([In, MarshalAs(UnmanagedType.BStr)] string devId);

        /// <summary>
        /// The folder list comes with its own error code, as the category list does.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020006)]
        void OnRequestFoldersFinished([In, MarshalAs(UnmanagedType.BStr)] string devId, [In] TFSList list, [In] int err);
    }
}
