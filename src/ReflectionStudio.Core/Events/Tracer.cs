/*
 * Writes an error to the trace listeners as the exception's message, then message.
 */
using System;
using System.Diagnostics;

namespace ReflectionStudio.Core.Events
{
    public static class Tracer
    {
        public static void Error(string message, Exception ex)
        {
            Trace.TraceError("{0}: {1}", ex.Message, message);
        }
    }
}
