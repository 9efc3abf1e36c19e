namespace UacHelper.SharedClasses
{
    /// <summary>
    /// Outcome of formatting or writing a flash drive, and the questions asked of the user while
    /// doing so. ErrorFailed and ErrorUACPress come from the calling side: the helper did not
    /// answer, or it could not be started.
    /// </summary>
    public enum WriteFlashResult
    {
        wfrSuccessful,
        wfrError,
        wfrDeviceLocked,
        wfrFileSystemNotSupported,
        wfrMediaNotFound,
        /// <summary>
        /// Question: all partitions of the drive will be deleted; go on?
        /// </summary>
        WFR_ABORT_OP_CONFIRM_IN_POST2017,
        ErrorFailed,
        ErrorUACPress
    }
}
