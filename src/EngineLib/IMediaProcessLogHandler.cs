/*
 * Declares a COM callback interface that native operations use to report messages, progress,
 * buffer status and stages, to prompt the user, and to ask whether the work has been cancelled. A
 * managed class implementing it is handed to media manager methods such as CreateBootableFlash and
 * CreateVHD.
 */
namespace EngineLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    [Guid("6DD934FE-018A-40C5-870F-1D544F26FFA4")]
    [ComImport, TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMediaProcessLogHandler
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnBurnMessage([In, MarshalAs(UnmanagedType.BStr)] string Message, TMediaProcessLogMessageType MessageType);
        /// <summary>
        /// Progress arrives as a double, while buffer status uses an int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnSetProgress([In] double nPercent);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnSetBuferStatus([In] int nPercent);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnMessageBox([In, MarshalAs(UnmanagedType.BStr)] string Message, [In] int MessageType);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetIsCanceled(out int pbIsCanceled);
        /// <summary>
        /// UnmanagedType.Error marshals the int as an HRESULT, so the final status of the operation
        /// is delivered as a value and is not turned into an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnFinish([MarshalAs(UnmanagedType.Error)] int hrResult);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetMaxStages([In] int nMaxStages);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetCurrentStage([In] int nStage);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetMaxStages(out int pnMaxStages);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetCurrentStage(out int pnStage);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnMessageEdit([In, MarshalAs(UnmanagedType.BStr)] string Caption, [In, MarshalAs(UnmanagedType.BStr)] string Label, [MarshalAs(UnmanagedType.BStr)] out string Text, [In] int TextSize, [In, MarshalAs(UnmanagedType.BStr)] string ImageFile, [In] int IsPassword, out int bRet);
    }
}
