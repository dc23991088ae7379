/*
 * Logging verbosity levels, numbered zero to two from quietest upward.
 */
namespace Briteza.EyeTrackerInfo.Models
{
    internal enum LogLevel
    {
        None,
        Error,
        Verbose
    }
}
