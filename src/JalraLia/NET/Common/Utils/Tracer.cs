using System;
using System.Diagnostics;

namespace JalraLia.NET.Common.Utils
{
    /// <summary>
    /// Writes diagnostic lines to the trace listeners the application has configured.
    /// </summary>
    public static class Tracer
    {
        public static void TraceWrite(string message, bool addTimestamp = true)
        {
            Trace.WriteLine(addTimestamp ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + message : message);
        }

        /// <summary>
        /// Traces the exception with the place it was caught, for example "EnumerateFiles".
        /// </summary>
        public static void TraceException(Exception exception, string place)
        {
            TraceWrite(place + ": " + exception);
        }
    }
}
