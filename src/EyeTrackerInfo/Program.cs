/*
 * Entry point that shares one Logger and one Output among the parser, loader and info provider. It
 * runs them in order: parse arguments, load the native library, print device info. The finally
 * block disposes the provider before the loader, so device and API handles are destroyed while the
 * library is still loaded.
 */
using Briteza.EyeTrackerInfo.Models;
using Briteza.EyeTrackerInfo.Utils;
using System;

namespace Briteza.EyeTrackerInfo
{
    internal class Program
    {
        private const int SuccessCode = 0;
        private const int ErrorCode = -1;

        private static Logger _logger;
        private static Output _output;
        private static ArgumentParser _argumentParser;
        private static NativeLibraryLoader _nativeLibraryLoader;
        private static StreamEngineInfoProvider _streamEngineInfoProvider;

        public static void Main(string[] args)
        {
            var exitCode = SuccessCode;

            try
            {
                _logger = new Logger();
                _output = new Output();
                _argumentParser = new ArgumentParser(_logger, _output);
                _argumentParser.ProcessArgs(args, out var shouldExit);

                // Help output and an invalid log level both end here with SuccessCode;
                // Environment.Exit stops the process, so the finally block does not run on this
                // path.
                if (shouldExit)
                    Environment.Exit(SuccessCode);

                _nativeLibraryLoader = new NativeLibraryLoader(_logger);

                if (!_nativeLibraryLoader.Load())
                {
                    _logger.Error("Failed to load native libraries, shutting down!");
                    Environment.Exit(ErrorCode);
                }

                _streamEngineInfoProvider = new StreamEngineInfoProvider(_logger, _output, _argumentParser);
                _streamEngineInfoProvider.PrintInfo();
            }
            catch (Exception exception)
            {
                _logger?.Error("Error occurred!", exception);
                // Only exceptions that escape these calls set ErrorCode; errors that PrintInfo
                // logs itself leave exitCode at SuccessCode.
                exitCode = ErrorCode;
            }
            finally
            {
                _argumentParser?.Dispose();
                _streamEngineInfoProvider?.Dispose();
                _nativeLibraryLoader?.Dispose();
            }

            Environment.Exit(exitCode);
        }
    }
}
