namespace EngineLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// This interface is implemented by the caller and called back by the engine while it writes a
    /// bootable image to a drive, next to IMediaProcessLogHandler.
    /// </summary>
    [Guid("7F6C658D-86D1-4DCE-B8EB-BA80978A0D17")]
    [ComImport, TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IProgressEvents
    {
        /// <summary>
        /// Names the file or step being processed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnSetLogEvent([In, MarshalAs(UnmanagedType.BStr)] string bsLogEvent);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnProgress([In] long nCurrentSector, [In] long nTotalPos);
        /// <summary>
        /// Nonzero asks the engine to stop.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnCheckCancel(out int pvbIsCancel);
    }
}
