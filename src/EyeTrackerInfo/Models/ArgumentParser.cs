/*
 * Turns the command-line arguments into a set of DeviceInfo flags that StreamEngineInfoProvider
 * later queries through HasArgument, and sets the shared Logger's level. ProcessArgs must run once
 * before HasArgument. It first handles a help request, then every log level argument, then the
 * field names. That order means the final log level is already set when unknown names are
 * reported. If nothing selects a field, every field is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Briteza.EyeTrackerInfo.Models
{
    internal class ArgumentParser : DisposableBase
    {
        private const string LogLevelArg = "/loglevel=";

        private readonly Logger _logger;
        private readonly Output _output;

        /// <summary>
        /// Maps each accepted name to the flag it adds. Names are matched after leading dashes are
        /// trimmed and the text is lowercased, and the help text lists these keys.
        /// </summary>
        private readonly Dictionary<string, DeviceInfo> _availableArguments =
            new Dictionary<string, DeviceInfo>
            {
                {"url", DeviceInfo.Url},
                {"serialnumber", DeviceInfo.SerialNumber},
                {"firmwareversion", DeviceInfo.FirmwareVersion},
                {"generation", DeviceInfo.Generation},
                {"model", DeviceInfo.Model},
                {"runtimebuildversion", DeviceInfo.RuntimeBuildVersion},
                {"integrationid", DeviceInfo.IntegrationId},
                {"integrationtype", DeviceInfo.IntegrationType},
                {"lotid", DeviceInfo.LotId},
                {"hwcalibrationversion", DeviceInfo.HardwareCalibrationVersion},
                {"hwcalibrationdate", DeviceInfo.HardwareCalibrationDate}
            };

        /// <summary>
        /// Selection built up with bitwise OR; it holds the enum's default value until ProcessArgs
        /// assigns it.
        /// </summary>
        private DeviceInfo _arguments;

        public ArgumentParser(Logger logger, Output output)
        {
            _logger = logger;
            _output = output;
        }

        public void ProcessArgs(string[] args, out bool shouldExit)
        {
            shouldExit = false;

            if (args == null || args.Length < 1)
            {
                _arguments = DeviceInfo.All;
                return;
            }

            // Only the first argument is checked for help, so '-?', '--help' or '--HELP' print
            // help, while 'help' in a later position is treated as an unknown name.
            var firstArg = args[0]?.TrimStart('-');

            if (string.Equals(firstArg, "?", StringComparison.Ordinal) ||
                string.Equals(firstArg, "help", StringComparison.OrdinalIgnoreCase))
            {
                _output.WriteLine($"\n" +
                                  $"####################   Arguments   ####################\n" +
                                  $"Available arguments (prefix each with --, e.g. --example):\n" +
                                  $"{string.Join("\n", _availableArguments.Keys)}\n" +
                                  $"\n" +
                                  $"####################   Logging   ####################\n" +
                                  $"You can configure logging by sending '/loglevel=<level>' where '<level>' is one of these values:\n" +
                                  $"{string.Join("\n", Enum.GetNames(typeof(LogLevel)))}");

                shouldExit = true;
                return;
            }

            // Each log level argument is applied in turn, so with '/loglevel=error
            // /loglevel=verbose' the last one wins. The first invalid one stops processing with
            // shouldExit set, after any earlier valid ones have already been applied.
            foreach (var arg in args)
            {
                if (arg == null || !arg.StartsWith(LogLevelArg, StringComparison.OrdinalIgnoreCase))
                    continue;

                var logLevelArgValue = arg.Substring(LogLevelArg.Length);

                if (!Enum.TryParse(logLevelArgValue, true, out LogLevel logLevel))
                {
                    _output.WriteLine($"'{logLevelArgValue}' is not a valid log level!");
                    shouldExit = true; // Exit without running tool.
                    return;
                }

                _logger.LogLevel = logLevel;
            }


            foreach (var value in args)
            {
                if (value == null)
                    continue;

                // For example '--Model' becomes 'model' and adds DeviceInfo.Model; repeating a
                // name changes nothing because OR is idempotent.
                var arg = value.TrimStart('-').ToLowerInvariant();

                if (_availableArguments.ContainsKey(arg))
                    _arguments |= _availableArguments[arg];
                else if (!arg.StartsWith(LogLevelArg, StringComparison.OrdinalIgnoreCase) &&
                         _logger.LogLevel == LogLevel.Verbose)
                    _logger.Info($"'{arg}' is not a supported argument!");
            }

            if (_arguments == DeviceInfo.Empty)
                _arguments = DeviceInfo.All;
        }

        public bool HasArgument(DeviceInfo deviceInfo)
        {
            return _arguments.HasFlag(deviceInfo) || _arguments.HasFlag(DeviceInfo.All);
        }
    }
}
