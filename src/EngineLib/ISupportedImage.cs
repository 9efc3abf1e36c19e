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
