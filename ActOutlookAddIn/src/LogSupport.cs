/*
 * Implements the ILogSupport interface by sending every message to one Logger, created in the
 * constructor and written at debug level under the statically imported LogSource. LogError picks
 * the text by exception type: a WebApiException logs its status code, a COMException its error
 * code, a TaskCanceledException a fixed no-token line, and any other exception its message.
 * BeginMethod and EndMethod write ">>" and "<<" markers so method entry and exit can be paired in
 * the log.
 */
using Act.WebAPI;
using Act.WebAPI.Exceptions;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using static ActOutlookAddIn.HistoryRecordingOptions;

namespace ActOutlookAddIn
{
    /// <summary>
    /// Every entry is written under HistoryRecordingOptions.LogSource, which comes from the static
    /// import.
    /// </summary>
    public class LogSupport : Act.WebAPI.ILogSupport
    {
        /// <summary>
        /// This single Logger serves every method, and LogWriter returns this same instance.
        /// </summary>
        private readonly Logger _log;
        public Logger LogWriter
        {
            get { return _log; }
        }

        public LogSupport()
        {
            _log = new Logger();
        }

        /// <summary>
        /// With CallerMemberName the method defaults to the caller's name when it is not passed.
        /// </summary>
        public void LogError(Exception exception, [CallerMemberName] string method = "")
        {
            if (exception is WebApiException ex)
            {
                _log.WriteDebug(LogSource, $"{method} * WebApiException: {ex.StatusCode} {ex.Message}");
            }
            else if (exception is COMException)
            {
                COMException comException = exception as COMException;
                _log.WriteDebug(LogSource, $"{method} * COMException: {comException.ErrorCode} {comException.Message}");
            }
            else if (exception is TaskCanceledException)
            {
                // The exception's own message is not logged here, only fixed text.
                _log.WriteDebug(LogSource, $"{method} @ TaskCanceledException: No Token (Task Cancelled)");
            }
            else
            {
                _log.WriteDebug(LogSource, $"{method} @ failed: {exception.Message}");
            }
        }

        public void LogDebug(string message)
        {
            _log.WriteDebug(LogSource, message);
        }

        public void BeginMethod(string typeName, [CallerMemberName] string methodName = "")
        {
            // For example, BeginMethod("AddinAPIHelper", "PrepareApi") writes
            // ">>AddinAPIHelper_PrepareApi()".
            _log.WriteDebug(LogSource, $">>{typeName}_{methodName}()");
        }

        public void EndMethod(string typeName, [CallerMemberName] string methodName = "")
        {
            // Unlike BeginMethod, the exit marker has no trailing "()".
            _log.WriteDebug(LogSource, $"<<{typeName}_{methodName}");
        }
    }
}
