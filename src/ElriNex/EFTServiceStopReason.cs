namespace ElriNex
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Why the file transfer service is stopped.
    /// </summary>
    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.EFTServiceStopReason")]
    public enum EFTServiceStopReason
    {
        /// <summary>
        /// The licence does not allow the current mode of operation.
        /// </summary>
        efrIllegalOperationMode = 1
    }
}
