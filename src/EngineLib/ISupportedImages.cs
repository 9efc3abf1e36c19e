namespace EngineLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The image formats the engine reads, from the engine's GetSupportedImages. Items run
    /// from 0 to GetCount() - 1.
    /// </summary>
    [Guid("EAB59983-4F14-432D-ACB1-BA19D4929AC4")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface ISupportedImages
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        int GetCount();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ISupportedImage GetItem([In] int Index);
    }
}
