/*
 * Wraps one BSTR structure string in a sequential Pack=8 struct for passing over COM.
 */
namespace ElriNex
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Pack=8), TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.TPlaceholdersList")]
    public struct TPlaceholdersList
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bsStructure;
    }
}
