namespace ElriNex
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Identifies a transfer task: the task number together with the id of the device it runs
    /// with. Passed by value to the progress and event callbacks.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8), TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.TTaskIdent")]
    public struct TTaskIdent
    {
        public int taskId;
        [MarshalAs(UnmanagedType.BStr)]
        public string bsDevId;
    }
}
