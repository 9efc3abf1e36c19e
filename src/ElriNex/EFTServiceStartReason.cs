namespace ElriNex
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Why the file transfer service is started.
    /// </summary>
    [TypeIdentifier("7E6FA6B5-48E9-4941-935E-C0959D86BA9A", "ElriNex.EFTServiceStartReason")]
    public enum EFTServiceStartReason
    {
        /// <summary>
        /// The user asked for it.
        /// </summary>
        efrUserAction = 1
    }
}
