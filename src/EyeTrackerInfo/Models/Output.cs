/*
 * Writes user-facing text to the console; a null message concatenates to an empty string, so
 * WriteLine() prints a blank line.
 */
using System;

namespace Briteza.EyeTrackerInfo.Models
{
    internal class Output
    {
        public void WriteLine(string message = null)
        {
            Console.WriteLine(Format(message));
        }

        private string Format(string message = null, Exception exception = null)
        {
            return message +
                   (exception == null
                       ? null
                       : $"\n{exception}");
        }
    }
}
