/*
 * Logger that discards every message and exception, usable wherever an ILogger is needed but no
 * log target exists; Dispose only suppresses finalization.
 */
using System;

namespace ZaldeTia
{
    public class DummyLogger : ILogger
    {
        public void Debug(string message, Exception? exception = null)
        { }

        public void Info(string message, Exception? exception = null)
        { }

        public void Warn(string message, Exception? exception = null)
        { }

        public void Error(string message, Exception? exception = null)
        { }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
