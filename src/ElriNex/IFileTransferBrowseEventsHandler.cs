/*
 * Declares the callbacks through which the service reports browsing and changes to a device's
 * content back to the program, which implements this COM interface. Most operations arrive as a
 * Started call and then a Finished call carrying an int error code, with devId tying the calls to
 * one device. A listing may deliver parts through OnRequestContentContinues before
 * OnRequestContentFinished. Downloads are tracked by a TTaskIdent instead of a device id. Calls
 * are dispatched by the DispIds, which run in sequence from 0x60020000, so the ids and member
 * order must stay as the service expects.
 */
namespace ElriNex
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Callback interface the service invokes while the content of a device is browsed and changed:
    /// listing, removing, creating folders, renaming, downloading and importing.
    /// </summary>
    [TypeIdentifier]
    [Guid("5E03ABB1-9068-459F-A3CF-5C902DFE55C8")]
    [ComImport]
    public interface IFileTransferBrowseEventsHandler
    {
        /// <summary>
        /// Opens a listing for devId; its parts and its end come through the two TFSList callbacks
        /// below.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020000)]
        void OnRequestContentStarted([In, MarshalAs(UnmanagedType.BStr)] string devId);

        /// <summary>
        /// Carries a TPlaceholdersList rather than a TFSList, so its entries are a different type
        /// from the listing's items.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020001)]
        void OnAddProgressPlaceholders([In, MarshalAs(UnmanagedType.BStr)] string devId, [In] TPlaceholdersList list, [In] int err);

        /// <summary>
        /// May come several times before OnRequestContentFinished, each with a part of the listing.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020002)]
        void OnRequestContentContinues([In, MarshalAs(UnmanagedType.BStr)] string devId, [In] TFSList list, [In] int err);

        /// <summary>
        /// Closes the listing opened by OnRequestContentStarted; it also passes a TFSList, so the
        /// last part of the listing can arrive here.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020003)]
        void OnRequestContentFinished([In, MarshalAs(UnmanagedType.BStr)] string devId, [In] TFSList list, [In] int err);

        /// <summary>
        /// Unlike the content listing, the SMB browse start also passes devName, and its finish
        /// call carries only an error code and no list.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020004)]
        void OnStartedBrowsingSmb([In, MarshalAs(UnmanagedType.BStr)] string devId, [In, MarshalAs(UnmanagedType.BStr)] string devName);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020005)]
        void OnFinishedBrowsingSmb([In, MarshalAs(UnmanagedType.BStr)] string devId, [In] int err);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020006)]
        void OnRemoveFilesStarted([In, MarshalAs(UnmanagedType.BStr)] string devId);

        /// <summary>
        /// Called once per file between OnRemoveFilesStarted and OnRemoveFilesFinished.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020007)]
        void OnFileRemoved([In, MarshalAs(UnmanagedType.BStr)] string devId, [In] int err, [In, MarshalAs(UnmanagedType.BStr)] string Path);

        /// <summary>
        /// Passes a second error code, separate from the per-file codes of OnFileRemoved.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020008)]
        void OnRemoveFilesFinished([In, MarshalAs(UnmanagedType.BStr)] string devId, [In] int err);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020009)]
        void OnMkDirStarted([In, MarshalAs(UnmanagedType.BStr)] string devId);

        /// <summary>
        /// Gives the new folder as a TFSItem together with the parent path it was created in.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x6002000a)]
        void OnMkDirFinished([In, MarshalAs(UnmanagedType.BStr)] string devId, [In, MarshalAs(UnmanagedType.BStr)] string parentPath, [In] TFSItem newItem, [In] int err);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x6002000b)]
        void OnRenameFileStarted([In, MarshalAs(UnmanagedType.BStr)] string devId);

        /// <summary>
        /// Pairs the old path with the resulting TFSItem, so a handler can find the old entry and
        /// replace it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x6002000c)]
        void OnRenameFileFinished([In, MarshalAs(UnmanagedType.BStr)] string devId, [In, MarshalAs(UnmanagedType.BStr)] string oldPath, [In] TFSItem newItem, [In] int err);

        /// <summary>
        /// The download callbacks are keyed by TTaskIdent, a task number plus a device id, rather
        /// than by a bare devId.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x6002000d)]
        void OnDownloadTaskStarted([In] TTaskIdent tId, [In, MarshalAs(UnmanagedType.BStr)] string devName);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x6002000e)]
        void OnDownloadTaskFinished([In] TTaskIdent tId, [In] int err);

        /// <summary>
        /// Has the same shape as OnRenameFileFinished: an old path, the resulting TFSItem and an
        /// error code.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x6002000f)]
        void OnFileImported([In, MarshalAs(UnmanagedType.BStr)] string devId, [In, MarshalAs(UnmanagedType.BStr)] string oldPath, [In] TFSItem newItem, [In] int err);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0x60020010)]
        void OnWillBeSentToAnotherCategory([In, MarshalAs(UnmanagedType.BStr)] string devId);
    }
}
