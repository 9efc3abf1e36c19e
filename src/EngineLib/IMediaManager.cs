/*
 * Declares the native engine's COM entry point for disc and image work: grabbing, checking,
 * burning, erasing, copying, saving, converting, importing, bootable flash drives and virtual
 * disks. Many operations follow a create-then-run pattern: a Create method hands back a parameter
 * object through an out argument, the caller fills it, and the matching action method consumes it.
 * Dispatch uses the IUnknown vtable, so member order must match the native table exactly;
 * reordering or inserting members would call the wrong native function.
 */
namespace EngineLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// The Guid must equal the native interface ID, because the runtime uses it in QueryInterface
    /// when a COM object is cast to this type.
    /// </summary>
    [Guid("02E06802-E28F-4021-B74B-50072AB28DD7")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface IMediaManager
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetGrabberProfiles([MarshalAs(UnmanagedType.Interface)] out IGrabberProfiles ppGrabberProfiles);
        /// <summary>
        /// Each void method here returns an HRESULT natively, so callers see a failing result as a
        /// thrown exception rather than a code.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CreateGrabParameters([MarshalAs(UnmanagedType.Interface)] out IGrabParameters pGrabParameters);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GrabImage([In, MarshalAs(UnmanagedType.Interface)] IGrabParameters pGrabParameters);
        /// <summary>
        /// nFileSize is a 64-bit value, so image sizes above 4 GB pass without truncation; the
        /// outcome comes back through pMountResult rather than as a return value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CheckImageFile([In, MarshalAs(UnmanagedType.BStr)] string bsFileName, [In, MarshalAs(UnmanagedType.BStr)] string bsPassword, [In] long nFileSize, out MountResult pMountResult);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CheckImageForRMPS([In, MarshalAs(UnmanagedType.BStr)] string bsFileName, out int pbHaveRMPSData, out int pbHaveSpace);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CreateBurnParameters([MarshalAs(UnmanagedType.Interface)] out IBurnParameters pBurnParameters);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CreateDiskCopyParameters([MarshalAs(UnmanagedType.Interface)] out IDiskCopyParameters pDiskCopyParameters);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void BurnImage([In, MarshalAs(UnmanagedType.Interface)] IBurnParameters pBurnParameters);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CreateEraseParameters([MarshalAs(UnmanagedType.Interface)] out IEraseParameters pEraseParameters);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Erase([In, MarshalAs(UnmanagedType.Interface)] IEraseParameters pEraseParameters);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CreateAudioList([MarshalAs(UnmanagedType.Interface)] out IAudioList ppAudioList);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CreateSaveImageParameters([MarshalAs(UnmanagedType.Interface)] out ISaveImageParameters pSaveImageParameters);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SaveToImage([MarshalAs(UnmanagedType.Interface)] ISaveImageParameters pSaveImageParameters);
        /// <summary>
        /// BurnTree and BurnProtectedTree take the same first three arguments; the protected
        /// variant adds a password passed as a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void BurnTree([In, MarshalAs(UnmanagedType.Interface)] IBurnParameters pBurnParameters, [In, MarshalAs(UnmanagedType.Interface)] EngineLib.ITree pTree, [In] DiskFileSystemType fileSystem);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void BurnProtectedTree([In, MarshalAs(UnmanagedType.Interface)] IBurnParameters pBurnParameters, [In, MarshalAs(UnmanagedType.Interface)] EngineLib.ITree pTree, [In] DiskFileSystemType fileSystem, [In, MarshalAs(UnmanagedType.BStr)] string bsPassword);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void BurnAudioList([In, MarshalAs(UnmanagedType.Interface)] IBurnParameters pBurnParameters, [In, MarshalAs(UnmanagedType.Interface)] IAudioList pAudioList);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CopyDisk([In, MarshalAs(UnmanagedType.Interface)] IDiskCopyParameters pDiskCopyParameters);
        /// <summary>
        /// ImportTree fills the caller-supplied tree and reports the detected file system, an
        /// additional-info indicator and the media type through three out parameters; pEventHandler
        /// is passed as a COM interface pointer for the native side to call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ImportTree([In, MarshalAs(UnmanagedType.BStr)] string bsFileName, [In, MarshalAs(UnmanagedType.Interface)] EngineLib.ITree pTree, [In, MarshalAs(UnmanagedType.BStr)] string bsPassword, [In, MarshalAs(UnmanagedType.Interface)] IReplaceItemEvents pEventHandler, out DiskFileSystemType pfsType, out int pbIsAdditionalInfoPresent, out MediaType pMediaType);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ImportAudioList([In, MarshalAs(UnmanagedType.BStr)] string bsFileName, [In, MarshalAs(UnmanagedType.Interface)] IAudioList pAudioList, [MarshalAs(UnmanagedType.BStr)] out string bsCDTitle, [MarshalAs(UnmanagedType.BStr)] out string bsCDPerformer);
        /// <summary>
        /// pbCancelState is passed by reference, so the native code receives a pointer to a byte
        /// rather than a value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ImportTreeFromDevice([In, MarshalAs(UnmanagedType.Interface)] EngineLib.ITree pTree, [In, MarshalAs(UnmanagedType.Interface)] IPhysicalDevice pPhysicalDevice, [In, MarshalAs(UnmanagedType.Interface)] IReplaceItemEvents pEventHandler, [In] ref byte pbCancelState);
        /// <summary>
        /// bUEFI, nOsIndex and bAsynch are plain 32-bit integers with no bool marshaling;
        /// pLogHandler is an IMediaProcessLogHandler, whose methods carry messages, progress and
        /// cancellation queries back to managed code.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CreateBootableFlash([In, MarshalAs(UnmanagedType.BStr)] string bsImagePath, [In, MarshalAs(UnmanagedType.BStr)] string bsDrive, [In, MarshalAs(UnmanagedType.BStr)] string bsPassword, [In] BootableImageOS os, [In] int bUEFI, [In] int nOsIndex, [In, MarshalAs(UnmanagedType.Interface)] IMediaProcessLogHandler pLogHandler, [In, MarshalAs(UnmanagedType.Interface)] IProgressEvents pPartLogHandler, [In] int bAsynch);
        /// <summary>
        /// The list comes back as an IOSesList, read through its Count property and GetItem.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetWindowsOsListFromImage([In, MarshalAs(UnmanagedType.BStr)] string bsImagePath, [MarshalAs(UnmanagedType.Interface)] out IOSesList ppOut);
        /// <summary>
        /// Three results come back at once: two integer indicators and a 64-bit install image size.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void IsWindowsImage([In, MarshalAs(UnmanagedType.BStr)] string bsImagePath, out int pbIsWindows, out int pbIsUEFI, out long pnInstallImageSize);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CanCreateBootableFlash([In, MarshalAs(UnmanagedType.BStr)] string bsDrive, out int pbResult);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void IsDeviceInProgress(out int pbVal);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CreateConvertCollection([MarshalAs(UnmanagedType.Interface)] out IConvertCollection ppConvertCollection);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CreateConvertParameters([MarshalAs(UnmanagedType.Interface)] out IConvertParameters ppConvertParameters);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ConvertImages([In, MarshalAs(UnmanagedType.Interface)] IConvertCollection pConvertCollection);
        /// <summary>
        /// Like CreateBootableFlash, this takes an IMediaProcessLogHandler and a bAsynch integer;
        /// the file size is 64-bit.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void CreateVHD([In, MarshalAs(UnmanagedType.BStr)] string bsFileName, [In] long nFileSize, [In] int bDynamicVHD, [In] int DriveBootRecord, [In] int bFormat, [In, MarshalAs(UnmanagedType.Interface)] IMediaProcessLogHandler pProcessHandler, [In] int bAsynch);
        /// <summary>
        /// The managed int return value is the native [out, retval] parameter; the HRESULT itself
        /// stays hidden and is thrown as an exception on failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        int CreateTrueCryptKeyFile([In, MarshalAs(UnmanagedType.BStr)] string bsFileName);
    }
}
