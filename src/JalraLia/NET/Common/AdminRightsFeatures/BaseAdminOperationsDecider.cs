using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Threading;
using JalraLia.NET.Common.WCF;

namespace JalraLia.NET.Common.AdminRightsFeatures
{
    /// <summary>
    /// Decides where an operation that needs administrator rights runs: on the local service when
    /// the process is already elevated, otherwise in an elevated helper program reached over a
    /// duplex named pipe. The derived class names the helper, its mutex and its pipe, and builds
    /// the channel factory.
    /// </summary>
    /// <typeparam name="TInterface">Service contract the helper offers over the pipe.</typeparam>
    /// <typeparam name="TService">Service class that carries the operations out in-process.</typeparam>
    public abstract class BaseAdminOperationsDecider<TInterface, TService>
        where TInterface : class, IInterProcessCommunicationServiceWCF
        where TService : class, TInterface
    {
        /// <summary>
        /// How long StartWCFService waits for a started helper to take its mutex, and Ping waits
        /// for it to open its pipe.
        /// </summary>
        private static readonly TimeSpan HelperStartTimeout = TimeSpan.FromSeconds(30);
        private const int HelperPollInterval = 200;

        /// <summary>
        /// Local service used when the process is elevated.
        /// </summary>
        protected TService operationsService;

        /// <summary>
        /// Factory for channels to the helper; null until built or when building failed.
        /// </summary>
        protected DuplexChannelFactory<TInterface> pipeFactory;

        /// <summary>
        /// Channel to the helper last handed out by PipeProxy.
        /// </summary>
        protected TInterface pipeProxy;

        /// <summary>
        /// Callback object the channel factory is built around. Its type is the callback contract
        /// of TInterface, which only the derived decider knows, so it is held as dynamic.
        /// </summary>
        protected dynamic _callbackInstance;

        #region Parameters

        /// <summary>
        /// File name of the helper program, looked up in the application folder.
        /// </summary>
        protected abstract string HelperApplicationName { get; }

        /// <summary>
        /// Name of the mutex the helper holds while it runs.
        /// </summary>
        protected abstract string HelperApplicationMutex { get; }

        /// <summary>
        /// Name of the pipe the helper listens on.
        /// </summary>
        protected abstract string PipeName { get; }

        /// <summary>
        /// Verb the helper is started with, "runas" for elevation.
        /// </summary>
        protected abstract string RunVerb { get; }

        #endregion

        /// <summary>
        /// True when the process is elevated, so operations run on the local service.
        /// </summary>
        protected bool IsExecuteInternally
        {
            get { return UACHelper.IsAdministrator; }
        }

        /// <summary>
        /// Channel to the helper. A missing, closed or faulted channel is replaced by a new one from
        /// the factory, which is built first if there is none. Setting null drops the channel, so
        /// the next read opens a new one.
        /// </summary>
        protected TInterface PipeProxy
        {
            get
            {
                var communicationObject = pipeProxy as ICommunicationObject;
                if (communicationObject != null &&
                    (communicationObject.State == CommunicationState.Faulted || communicationObject.State == CommunicationState.Closed))
                {
                    communicationObject.Abort();
                    pipeProxy = null;
                }
                if (pipeProxy == null)
                {
                    if (pipeFactory == null)
                    {
                        RecreateFactory();
                    }
                    if (pipeFactory != null)
                    {
                        pipeProxy = pipeFactory.CreateChannel();
                    }
                }
                return pipeProxy;
            }
            set
            {
                pipeProxy = value;
            }
        }

        /// <summary>
        /// Builds pipeFactory for the helper's pipe.
        /// </summary>
        public abstract void RecreateFactory();

        /// <summary>
        /// Makes sure the helper runs: true when its mutex is already held, otherwise it is started
        /// with RunVerb and true is returned once it holds its mutex. False when it cannot be
        /// started, including when the user declines the elevation prompt, or exits first.
        /// </summary>
        protected bool StartWCFService()
        {
            if (IsHelperRunning())
            {
                return true;
            }
            Process helper;
            try
            {
                var startInfo = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, HelperApplicationName))
                {
                    UseShellExecute = true,
                    Verb = RunVerb
                };
                helper = Process.Start(startInfo);
            }
            catch (Win32Exception)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            if (helper == null)
            {
                return false;
            }
            var stopwatch = Stopwatch.StartNew();
            while (stopwatch.Elapsed < HelperStartTimeout)
            {
                if (IsHelperRunning())
                {
                    return true;
                }
                if (helper.HasExited)
                {
                    return false;
                }
                Thread.Sleep(HelperPollInterval);
            }
            return false;
        }

        /// <summary>
        /// Asks the helper whether it answers, through the contract's Ping. A helper that has just
        /// taken its mutex may not listen yet, and a channel to a helper that has since exited is
        /// broken, so a failed call is retried on a new channel for a while as long as the helper
        /// runs.
        /// </summary>
        public bool Ping()
        {
            var stopwatch = Stopwatch.StartNew();
            while (true)
            {
                try
                {
                    var proxy = PipeProxy;
                    return proxy != null && proxy.Ping();
                }
                catch (CommunicationException)
                {
                    PipeProxy = null;
                    if (stopwatch.Elapsed >= HelperStartTimeout || !IsHelperRunning())
                    {
                        return false;
                    }
                    Thread.Sleep(HelperPollInterval);
                }
                catch (TimeoutException)
                {
                    PipeProxy = null;
                    return false;
                }
            }
        }

        /// <summary>
        /// The helper runs while its mutex exists. A mutex created by the elevated helper may deny
        /// this process access, which still means it exists.
        /// </summary>
        private bool IsHelperRunning()
        {
            try
            {
                Mutex mutex;
                if (Mutex.TryOpenExisting(HelperApplicationMutex, out mutex))
                {
                    mutex.Dispose();
                    return true;
                }
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return true;
            }
        }
    }
}
