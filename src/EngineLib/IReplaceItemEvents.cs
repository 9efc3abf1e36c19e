namespace EngineLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// This interface is implemented by the caller and called back by the engine while it imports
    /// a tree, once for each file that is already in the project.
    /// </summary>
    [Guid("E8F12CEC-DBC6-4F02-A99D-1EB8EABE7926")]
    [ComImport, TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IReplaceItemEvents
    {
        /// <summary>
        /// Returns an enumFileExistsAction value. A failure HRESULT stops the import.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        int NeedReplaceFile([In, MarshalAs(UnmanagedType.BStr)] string bsFileName);
        /// <summary>
        /// The window the engine uses as owner of anything it shows.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetHWND(out IntPtr phWnd);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetHWND([In] IntPtr hWnd);
    }
}
