using System;
using System.ServiceModel;
using System.Threading;
using DotNetCommon.Utils;
using JalraLia.NET.Common.WCF;
using UacHelper;

namespace DTLiteHelper
{
    /// <summary>
    /// The elevated helper. It holds the mutex the program checks to see whether it runs, hosts the
    /// admin operations on the program's named pipe, and exits when the shutdown command arrives.
    /// </summary>
    public static class Program
    {
        private const string MutexName = "DT10UACMutex";
        private const string PipeName = "DT10UACPipe";

        public static void Main()
        {
            bool createdNew;
            using (var mutex = new Mutex(true, MutexName, out createdNew))
            {
                // Another helper already serves the pipe.
                if (!createdNew)
                {
                    return;
                }
                AdminOperationsService.DaemonEngine = EngineHelper.DaemonEngine;

                var shutdown = new ManualResetEvent(false);
                BaseInterProcessCommunicationServiceWCF.ShutdownRequested += (sender, args) => shutdown.Set();

                // The same ten-minute limits as the program's side of the pipe, since partitioning,
                // formatting and image writing can run long within a single call.
                var binding = new NetNamedPipeBinding();
                binding.SendTimeout = TimeSpan.FromMinutes(10);
                binding.CloseTimeout = TimeSpan.FromMinutes(10);
                binding.OpenTimeout = TimeSpan.FromMinutes(10);
                binding.ReceiveTimeout = TimeSpan.FromMinutes(10);

                var host = new ServiceHost(typeof(AdminOperationsService), new Uri("net.pipe://localhost/" + PipeName));
                host.AddServiceEndpoint(typeof(IAdminRequiredOperations), binding, PipeName);
                host.Open();
                shutdown.WaitOne();
                host.Abort();
                mutex.ReleaseMutex();
            }
        }
    }
}
