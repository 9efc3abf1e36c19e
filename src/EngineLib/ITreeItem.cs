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
