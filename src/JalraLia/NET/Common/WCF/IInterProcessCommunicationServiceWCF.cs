using System.ServiceModel;

namespace JalraLia.NET.Common.WCF
{
    /// <summary>
    /// Operations every service reached over the inter-process pipe offers: a ping that tells
    /// whether the other side answers, and the command that makes the hosting process exit.
    /// </summary>
    [ServiceContract]
    public interface IInterProcessCommunicationServiceWCF
    {
        /// <summary>
        /// Returns true when the service answers.
        /// </summary>
        [OperationContract]
        bool Ping();

        /// <summary>
        /// Asks the process that hosts the service to exit. One-way, so the caller does not wait
        /// for a reply from a process that is going away.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendShutdownCommand();
    }
}
