namespace EngineLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Information about one image file, from the engine's GetImageInfo or from an image
    /// catalog item. For a catalog item, set Path and then call Validate to point it at a file.
    /// </summary>
    [Guid("6E2BB756-C1CD-4C3D-94A2-0BB8474E8E2A")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface IImageInfo
    {
        string Path { [MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        /// <summary>
        /// Result of the last validation. ivNetImage marks an image on a network path whose
        /// details are read only after RefreshValidation.
        /// </summary>
        ImageValidation ImageValidation { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        bool IsAudio { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        long SectorsCount { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// Size of the image file in bytes.
        /// </summary>
        long FileSize { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        /// <summary>
        /// Validates the image at Path.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Validate();
        /// <summary>
        /// Validates again with the given kind, a TypeValidationKind value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void RefreshValidation([In] int nValidationKind);
        /// <summary>
        /// Returns null when the image's media cannot be read.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IMediaInfo GetMediaInfo();
    }
}
