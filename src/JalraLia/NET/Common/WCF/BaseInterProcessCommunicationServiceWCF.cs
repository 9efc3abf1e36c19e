using System;
using System.Threading;

namespace JalraLia.NET.Common.WCF
{
    /// <summary>
    /// Base of the services that run either in the calling process or in a helper process behind
    /// the inter-process pipe. It answers pings, reports a shutdown request to the hosting
    /// process, and runs callbacks in the synchronization context the caller handed in.
    /// </summary>
    public class BaseInterProcessCommunicationServiceWCF : IInterProcessCommunicationServiceWCF
    {
        /// <summary>
        /// Context callbacks are run in. Set by the client side when the service runs in its own
        /// process; null in a helper process, where callbacks run on the calling thread.
        /// </summary>
        public static SynchronizationContext SynchronizationContext { get; set; }

        /// <summary>
        /// Raised when SendShutdownCommand arrives, so the hosting process can close its host and
        /// exit.
        /// </summary>
        public static event EventHandler ShutdownRequested;

        public bool Ping()
        {
            return true;
        }

        public void SendShutdownCommand()
        {
            var handler = ShutdownRequested;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs the action in SynchronizationContext and waits for it, or directly when no context
        /// was handed in.
        /// </summary>
        protected static void ExecuteInSynchronizationContext(Action action)
        {
            var context = SynchronizationContext;
            if (context == null || context == SynchronizationContext.Current)
            {
                action();
                return;
            }
            context.Send(state => action(), null);
        }
    }
}
