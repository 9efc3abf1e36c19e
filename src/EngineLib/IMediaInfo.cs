/*
 * Declares a COM interface through which managed code queries a native media description: its
 * type, tracks, sessions, size, audio length, sector count and identifier. Calls go through the
 * IUnknown vtable in declaration order, and a failing native result surfaces as an exception
 * instead of a return code.
 */
namespace EngineLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    [Guid("3BB86DDD-EE81-4B32-86E1-5992E57781ED")]
    [TypeIdentifier]
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaInfo
    {
        /// <summary>
        /// This member has the same name as object.GetType, so a call on an IMediaInfo-typed
        /// reference reaches this native method instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        MediaType GetType();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetTypeStr();
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetIsCD();
        [MethodImpl(MethodImplOptions.InternalCall)]
        TTrackInfo GetTrack([In] int idx, [In] int bCopyStrData);
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetTracksNum();
        [MethodImpl(MethodImplOptions.InternalCall)]
        long GetSessionsNum();
        [MethodImpl(MethodImplOptions.InternalCall)]
        long GetSize();
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetAudioLen();
        [MethodImpl(MethodImplOptions.InternalCall)]
        long GetSectorsNum();
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetMediaId([MarshalAs(UnmanagedType.BStr)] out string pbsMediaId);
    }
}
