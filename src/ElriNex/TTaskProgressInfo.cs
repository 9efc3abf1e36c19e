// The service's type library is not in the sources: the fields of this struct are unknown, and no
// caller reads one, so none is declared. The callbacks receive it by value, so the native layout
// has to be filled in from the type library before its contents can be used.
namespace ElriNex
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Progress of a sending, receiving or backup task, handed to the progress callbacks and passed
    /// on unchanged to the program's handlers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8), TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.TTaskProgressInfo")]
    public struct TTaskProgressInfo
    {
    }
}
