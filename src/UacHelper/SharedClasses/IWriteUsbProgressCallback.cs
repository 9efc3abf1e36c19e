using System.ServiceModel;
using EngineLib;

namespace UacHelper.SharedClasses
{
    /// <summary>
    /// Callback contract of the admin operations: progress, log lines, the final result, cancel
    /// queries and confirmation questions travel from the side that runs an operation to the
    /// caller's progress page.
    /// </summary>
    public interface IWriteUsbProgressCallback
    {
        [OperationContract]
        void OnBurnMessage(string Message, TMediaProcessLogMessageType MessageType);

        [OperationContract]
        void OnSetProgress(double nPercent);

        [OperationContract]
        void OnFinish(int hrResult);

        [OperationContract]
        void OnProgress(long nCurrentSector, long nTotalPos);

        [OperationContract]
        void OnSetLogEvent(string bsLogEvent);

        /// <summary>
        /// Non-zero when the user has asked to cancel.
        /// </summary>
        [OperationContract]
        int GetIsCanceled();

        [OperationContract]
        void SetMaxStages(int nMaxStages);

        [OperationContract]
        void SetCurrentStage(int nStage);

        /// <summary>
        /// Asks the user the given question; true when the user agrees.
        /// </summary>
        [OperationContract]
        bool AskUserConfirmation(WriteFlashResult question);
    }
}
