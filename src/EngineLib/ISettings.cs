namespace EngineLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The engine's stored settings, got from the engine's GetSettings. Values are kept by
    /// name inside a namespace; an empty namespace string means the default one.
    /// </summary>
    [Guid("0169E39A-A14C-4306-80C0-A1045B475216")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface ISettings
    {
        /// <summary>
        /// Returns nDefault when no value is stored under that name.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetInt([In, MarshalAs(UnmanagedType.BStr)] string bsName, [In, MarshalAs(UnmanagedType.BStr)] string bsNamespace, [In] int nDefault);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void SetInt([In, MarshalAs(UnmanagedType.BStr)] string bsName, [In, MarshalAs(UnmanagedType.BStr)] string bsNamespace, [In] int nValue);
        /// <summary>
        /// 1 when images are to be mounted again at start.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetAutomount();
    }
}
