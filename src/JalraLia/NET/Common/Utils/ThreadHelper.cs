using System;
using System.Windows;

namespace JalraLia.NET.Common.Utils
{
    /// <summary>
    /// Runs code on the application's UI thread.
    /// </summary>
    public static class ThreadHelper
    {
        /// <summary>
        /// With wait the action has run when this returns (at once when called on the UI thread),
        /// and its exceptions reach the caller; without wait it is queued and this returns at
        /// once.
        /// </summary>
        public static void ExecuteInMainDispatcher(Action action, bool wait = true)
        {
            var dispatcher = Application.Current.Dispatcher;
            if (wait)
                dispatcher.Invoke(action);
            else
                dispatcher.BeginInvoke(action);
        }
    }
}
