namespace EngineLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// One audio file format of ISupportedAudioFiles.
    /// </summary>
    [Guid("451B6743-437E-4CCC-8388-DA776D970D5A")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface ISupportedAudio
    {
        /// <summary>
        /// File dialog pattern, such as "*.iso"; one entry may list several patterns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetMask();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetDescription();
    }
}
