// The service's type library is not in the sources: the numbering of this enum is unknown. It is
// passed as an int to IDSFileTransferManager.Start, whose parameter is named bForceState, and the
// only caller restarts a service that was stopped by the licence; so the value is taken as 1
// (true).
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
