// The engine's type library is not in the sources: this interface's GUID and the order of its
// members are unknown. The Guid below was freshly generated only so that the attribute has a
// value, and the members are the ones the callers use.
namespace EngineLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// One entry of the image catalog: a display name and the image it stands for.
    /// </summary>
    [Guid("532BA48E-D1EC-411A-A1CD-C2C68B1F5356")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface ITreeItem
    {
        string Name { [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetImageInfo([MarshalAs(UnmanagedType.Interface)] out IImageInfo ppImageInfo);
    }
}
