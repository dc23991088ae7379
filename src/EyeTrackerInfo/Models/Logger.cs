/*
 * Writes log messages to the console, filtered by LogLevel. Info prints only at Verbose, Error
 * prints at Error or Verbose, and any other level suppresses both. An exception, when given, is
 * appended on a new line after the message.
 */
using System;

namespace Briteza.EyeTrackerInfo.Models
{
    internal class Logger
    {
        public LogLevel LogLevel { get; set; }

        public void Info(string message)
        {
            if (LogLevel != LogLevel.Verbose)
                return;

            Console.WriteLine(Format("INFO", message));
        }

        public void Error(string message, Exception exception = null)
        {
            if (LogLevel != LogLevel.Error && LogLevel != LogLevel.Verbose)
                return;

            Console.WriteLine(Format("ERROR", message, exception));
        }

        private string Format(string level, string message = null, Exception exception = null)
        {
            return $"{message}" +
                   $"{(exception != null ? $"\n{exception}" : null)}";
        }
    }
}
