/*
 * Declares a COM interface listing the operating systems reported for a Windows image, read
 * through Count and GetItem, which returns a name, an index and a major and minor version for each
 * entry.
 */
namespace EngineLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    [Guid("2C40774D-C1D2-4953-979B-F843F1D716AC")]
    [TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    public interface IOSesList
    {
        [DispId(0x60020000)]
        int Count { [MethodImpl(MethodImplOptions.InternalCall)] get; }

        [MethodImpl(MethodImplOptions.InternalCall)]
        void GetItem([In] int nIndex, [MarshalAs(UnmanagedType.BStr)] out string pbsOsName, out int pnOsIndex, out int pnMajorVersion, out int pnMinorVersion);
    }
}
