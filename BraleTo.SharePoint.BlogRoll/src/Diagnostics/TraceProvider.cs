using System;
using System.Diagnostics;
using BraleTo.SharePoint.BlogRoll.Common;

namespace BraleTo.SharePoint.Diagnostics
{
    /// <summary>
    /// Severity of a trace line.
    /// </summary>
    public enum TraceSeverity
    {
        /// <summary>
        /// The only severity. Its name is the first field of every trace line.
        /// </summary>
        High
    }

    /// <summary>
    /// Writes the product's trace lines through System.Diagnostics.Trace.
    /// </summary>
    public static class TraceProvider
    {
        /// <summary>
        /// Registers the trace provider: the lines that follow reach the trace listeners at once.
        /// </summary>
        public static void RegisterTraceProvider()
        {
            // Trace settings are process-wide, and AutoFlush stays true after
            // UnregisterTraceProvider.
            Trace.AutoFlush = true;
        }

        /// <summary>
        /// Unregisters the trace provider and flushes what was written.
        /// </summary>
        public static void UnregisterTraceProvider()
        {
            // This only flushes; it does not reset AutoFlush.
            Trace.Flush();
        }

        /// <summary>
        /// Writes an exception as a trace line of high severity.
        /// </summary>
        public static void WriteTrace(Exception exception, Type type)
        {
            WriteTrace(TraceSeverity.High, exception == null ? string.Empty : exception.ToString(), type);
        }

        /// <summary>
        /// Writes a message as a trace line.
        /// </summary>
        public static void WriteTrace(TraceSeverity severity, string message, Type type)
        {
            // Example line: "High: <ProductName>: BraleTo.SharePoint.BlogRoll.SearchProcessor:
            // <exception text>". A null type leaves that field empty.
            Trace.WriteLine(severity + ": " + Constants.ProductName + ": " + (type == null ? string.Empty : type.FullName) + ": " + message);
        }
    }
}
