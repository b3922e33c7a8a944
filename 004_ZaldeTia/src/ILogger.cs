/*
 * Four log levels from DEBUG to ERROR, and a disposable logger with one method per level, each
 * taking a message and an optional exception.
 */
using System;

namespace ZaldeTia
{
    internal enum LogLevel
    {
        DEBUG, INFO, WARN, ERROR
    }

    public interface ILogger : IDisposable
    {
        void Debug(string message, Exception exception = null);
        void Info(string message, Exception exception = null);
        void Warn(string message, Exception exception = null);
        void Error(string message, Exception exception = null);
    }
}
