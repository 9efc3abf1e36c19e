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
