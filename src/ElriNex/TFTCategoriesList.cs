/*
 * Wraps a single BSTR category list so it can cross COM as a sequential struct.
 */
namespace ElriNex
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.TFTCategoriesList"), StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct TFTCategoriesList
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bsCatList;
    }
}
