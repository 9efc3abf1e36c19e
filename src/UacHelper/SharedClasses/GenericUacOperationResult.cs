namespace UacHelper.SharedClasses
{
    /// <summary>
    /// Outcome of an operation that needs administrator rights.
    /// </summary>
    public enum GenericUacOperationResult
    {
        Ok,
        /// <summary>
        /// The elevated helper could not be started, as when the user declines the prompt.
        /// </summary>
        UserCanceled,
        /// <summary>
        /// The operation ran and Windows reported a failure.
        /// </summary>
        Failed
    }
}
