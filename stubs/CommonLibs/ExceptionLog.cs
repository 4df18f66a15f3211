// Stand-in for the host's exception logger: the log interface of the loggers it hands out.
using System;
using NLog;

namespace torneTec.ExceptionLogger
{
    /// <summary>A log of unexpected exceptions.</summary>
    public interface ILog
    {
        /// <summary>Logs the exception as an error.</summary>
        void Error(Exception exception);

        /// <summary>Logs the text as a warning.</summary>
        void Warn(string message);

        /// <summary>Logs the text as information.</summary>
        void Info(string message);
    }

    /// <summary>The NLog logger the exception logger hands out.</summary>
    public class ExceptionLog : Logger, ILog
    {
        /// <inheritdoc/>
        void ILog.Error(Exception exception)
        {
            Error(exception, exception?.Message);
        }

        /// <inheritdoc/>
        void ILog.Warn(string message)
        {
            Warn(message);
        }

        /// <inheritdoc/>
        void ILog.Info(string message)
        {
            Info(message);
        }
    }
}
