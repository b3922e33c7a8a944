/*
 * Writes log entries to a file that is created or truncated at construction, dropping messages
 * below a minimum level. Each entry is one timestamped line tagged with its level, optionally
 * followed by the exception text, and it is flushed at once so the file stays current for readers.
 * Writes and disposal share one lock, and any failure while writing is swallowed.
 */
using System;
using System.IO;

namespace ZaldeTia
{
    internal class FileLogger : ILogger
    {
        private readonly TextWriter _outputFile;

        private readonly object _lock = new();

        private readonly LogLevel _logLevel;

        /// <summary>
        /// Both opening failures are rethrown as one IOException wrapping the cause, which is the
        /// type ZaldeTiaApp.Initialize catches to fall back to no logging.
        /// </summary>
        public FileLogger(string filePath, LogLevel logLevel = LogLevel.ERROR)
        {
            _logLevel = logLevel;

            Exception? exception = null;

            try
            {
                // FileMode.Create truncates an earlier log; FileShare.Read lets other processes
                // read the file but not write it while the logger holds it.
                _outputFile = new StreamWriter(File.Open(filePath, FileMode.Create, FileAccess.Write, FileShare.Read));
            }
            catch (IOException ioException)
            {
                exception = ioException;
            }
            catch (UnauthorizedAccessException unauthorizedException)
            {
                exception = unauthorizedException;
            }

            if (exception != null || _outputFile == null)
            {
                throw new IOException("Initialization of the logger failed", exception);
            }
        }

        public void Debug(string message, Exception? exception = null) => Log(LogLevel.DEBUG, message, exception);

        public void Info(string message, Exception? exception = null) => Log(LogLevel.INFO, message, exception);

        public void Warn(string message, Exception? exception = null) => Log(LogLevel.WARN, message, exception);

        public void Error(string message, Exception? exception = null) => Log(LogLevel.ERROR, message, exception);

        private void Log(LogLevel logLevel, string message, Exception? exception = null)
        {
            // Only levels at or above the configured one are written; with ERROR as threshold,
            // only ERROR messages are written, as the comparison is on enum order.
            if (_logLevel.CompareTo(logLevel) > 0)
            {
                return;
            }

            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            // The lock keeps lines from concurrent callers from interleaving and keeps Dispose
            // from closing the writer partway through an entry.
            lock (_lock)
            {
                try
                {
                    _outputFile.WriteLine($"[{DateTime.Now:G}][{logLevel.DisplayName()}] {message}");
                    
                    if (exception != null)
                    {
                        _outputFile.WriteLine(exception.ToString());
                    }

                    _outputFile.Flush();
                }
                catch
                { }
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _outputFile?.Dispose();
            }
        }
    }

    internal static class LogLevelEnumExtension
    {
        /// <summary>
        /// An unlisted level throws here, but since Log calls this inside its try, the exception is
        /// swallowed and that entry is silently dropped.
        /// </summary>
        public static string DisplayName(this LogLevel logLevel) =>
            logLevel switch
            {
                LogLevel.INFO => "INFO",
                LogLevel.WARN => "WARN",
                LogLevel.ERROR => "ERROR",
                LogLevel.DEBUG => "DEBUG",
                _ => throw new NotImplementedException()
            };
    }
}
