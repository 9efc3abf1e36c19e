// The engine's type library is not in the sources: this interface's GUID and the order of its
// members are unknown. The Guid below was freshly generated only so that the attribute has a
// value, and the members are the ones the callers use.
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
