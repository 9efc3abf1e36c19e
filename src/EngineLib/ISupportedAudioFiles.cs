// The engine's type library is not in the sources: this interface's GUID and the order of its
// members are unknown. The Guid below was freshly generated only so that the attribute has a
// value, and the members are the ones the callers use.
namespace EngineLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The audio file formats the engine reads, from the engine's GetSupportedAudio. Items
    /// run from 0 to GetCount() - 1.
    /// </summary>
    [Guid("C3EDFF3D-304F-4EBF-B2EC-5B0F2086D1AB")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface ISupportedAudioFiles
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetCount();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISupportedAudio GetItem([In] int Index);
    }
}
