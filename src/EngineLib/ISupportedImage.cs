// The engine's type library is not in the sources: this interface's GUID and the order of its
// members are unknown. The Guid below was freshly generated only so that the attribute has a
// value, and the members are the ones the callers use. The interface's name is not in the sources
// either: it is named after its collection, as ISupportedAudio is after ISupportedAudioFiles.
namespace EngineLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// One image format of ISupportedImages.
    /// </summary>
    [Guid("E73FDDEC-EA0B-46AE-AA2F-6A339E104CE9")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface ISupportedImage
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
