namespace EngineLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Parameters of IMediaManager.SaveToImage: the content (a file tree or an audio list), the
    /// image options and the output file. Flags are 32-bit ints, 0 or nonzero.
    /// </summary>
    [Guid("3D137888-778B-4838-84C8-1369C69435A5")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface ISaveImageParameters
    {
        /// <summary>
        /// pTree may be null for an audio image, whose content comes from SetAudioList.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetTree([In, MarshalAs(UnmanagedType.Interface)] ITree pTree, [In] DiskFileSystemType fileSystem);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetAudioList([In, MarshalAs(UnmanagedType.Interface)] IAudioList pAudioList);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetDiskType([In] DiskType diskType);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetCDTextTitle([In, MarshalAs(UnmanagedType.BStr)] string bsCDTextTitle);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetCDTextPerformer([In, MarshalAs(UnmanagedType.BStr)] string bsCDTextPerformer);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetCompress([In] int bCompress);
        /// <summary>
        /// The split size takes effect only when bSplitImage is nonzero.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetSplitInfo([In] int bSplitImage, [In] int nSplitSize);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetPassword([In] int bCryptPassword, [In, MarshalAs(UnmanagedType.BStr)] string bsPassword);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetOutputFileName([In, MarshalAs(UnmanagedType.BStr)] string bsFileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetOutputFileName([MarshalAs(UnmanagedType.BStr)] out string pbsFileName);
        /// <summary>
        /// With a nonzero flag SaveToImage returns at once and the end is reported through the log
        /// handler's OnFinish.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetAsynchronous([In] int bAsynch);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetLogHandler([In, MarshalAs(UnmanagedType.Interface)] IMediaProcessLogHandler pVal);
    }
}
