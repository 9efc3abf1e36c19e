// The service's type library is not in the sources: the numbering of this enum is unknown. It is
// passed as an int to IDSFileTransferManager.Stop, whose parameter is named byLicense, and the
// only caller stops the service for a licence reason and later expects efsStoppedByLicense; so
// the value is taken as 1 (true).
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
