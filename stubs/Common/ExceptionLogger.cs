// Stand-in for the host's exception logger: hands out NLog loggers.
using NLog;

namespace torneTec.ExceptionLogger
{
    /// <summary>Creates the loggers for unexpected exceptions.</summary>
    public static class UnexpectedExceptionLogFactory
    {
        /// <summary>Creates the logger of the named class.</summary>
        public static ExceptionLog CreateLogger(string name)
        {
            return (ExceptionLog)LogManager.GetLogger("UnexpectedExceptions." + name, typeof(ExceptionLog));
        }
    }
}
