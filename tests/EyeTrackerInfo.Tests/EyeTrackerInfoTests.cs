/*
 * Exercises argument parsing, help output, native loading and tracker printing through the
 * console. Each test gets a fresh class instance whose constructor redirects Console output into a
 * StringWriter, so assertions compare everything printed since then. Printing tests first write
 * tracker lines to tobii_trackers.txt and parse the arguments. They then run and dispose a
 * StreamEngineInfoProvider.
 */
using System;
using System.Diagnostics;
using System.IO;
using Briteza.EyeTrackerInfo.Models;
using Xunit;

namespace Briteza.EyeTrackerInfo.Tests
{
    public class EyeTrackerInfoTests
    {
        /// <summary>
        /// Each line holds eleven semicolon-separated fields, as the expected output maps them:
        /// URL, serial number, model, generation, firmware version, integration ID, calibration
        /// version, calibration date, lot ID, integration type and runtime build version.
        /// </summary>
        private const string TwoTrackers =
            "tobii-prp://IS5FF-1;IS5FF-1;Eye Tracker 5;IS5;2.27.0;ID-7;1.0;2020-03-01;LOT-42;USB;1.19.0\n" +
            "tobii-prp://IS4-2;IS4-2;Eye Tracker 4C;IS4;1.0.0;ID-8;2.0;2019-01-01;LOT-43;ETH;1.18.0\n";

        private readonly StringWriter _console = new StringWriter();
        private readonly Logger _logger = new Logger();
        private readonly Output _output = new Output();
        private readonly ArgumentParser _argumentParser;

        public EyeTrackerInfoTests()
        {
            Console.SetOut(_console);
            _argumentParser = new ArgumentParser(_logger, _output);
        }

        [Fact]
        public void HelpListsEveryArgumentAndLogLevelAndExits()
        {
            _argumentParser.ProcessArgs(new[] { "--help" }, out var shouldExit);

            Assert.True(shouldExit);
            foreach (var name in new[] { "url", "serialnumber", "firmwareversion", "generation", "model",
                         "runtimebuildversion", "integrationid", "integrationtype", "lotid",
                         "hwcalibrationversion", "hwcalibrationdate", "None", "Error", "Verbose" })
                Assert.Contains($"\n{name}\n", _console + "\n");
        }

        [Fact]
        public void HelpThatCannotBeWrittenExitsWithTheErrorCode()
        {
            // /dev/full makes every console write fail, before anything else is created.
            var startInfo = new ProcessStartInfo("sh")
            {
                ArgumentList = { "-c", "exec dotnet \"$0\" --help > /dev/full", typeof(Program).Assembly.Location }
            };

            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
                // Expects exit code 255 when the help text cannot be written.
                Assert.Equal(255, process.ExitCode);
            }
        }

        [Fact]
        public void UnknownLogLevelExitsBeforeAnythingRuns()
        {
            _argumentParser.ProcessArgs(new[] { "--model", "/loglevel=loud" }, out var shouldExit);

            Assert.True(shouldExit);
            // The message is the whole output, so nothing requested by --model runs.
            Assert.Equal("'loud' is not a valid log level!\n", _console.ToString());
        }

        [Fact]
        public void NativeLoadingFailsOutsideWindowsAndLogsOnlyFromErrorLevel()
        {
            var nativeLibraryLoader = new NativeLibraryLoader(_logger);

            Assert.False(nativeLibraryLoader.Load());
            // At the default level the failure prints nothing; after /loglevel=error the same
            // failure prints exactly one line.
            Assert.Equal("", _console.ToString());

            _argumentParser.ProcessArgs(new[] { "/loglevel=error" }, out _);

            Assert.False(nativeLibraryLoader.Load());
            Assert.Equal("This tool is only supported on Windows!\n", _console.ToString());
        }

        [Fact]
        public void NoArgumentsPrintsAllOfTheFirstTrackerLabelled()
        {
            // Only the first tracker is printed, each value labelled, in a fixed order that
            // differs from the field order in the line.
            Assert.Equal("Connected eye tracker: tobii-prp://IS5FF-1\n" +
                         "Serial number: IS5FF-1\n" +
                         "Firmware version: 2.27.0\n" +
                         "Generation: IS5\n" +
                         "Model: Eye Tracker 5\n" +
                         "Runtime build version: 1.19.0\n" +
                         "Integration ID: ID-7\n" +
                         "Integration type: USB\n" +
                         "Lot ID: LOT-42\n" +
                         "Hardware calibration version: 1.0\n" +
                         "Hardware calibration date: 2020-03-01\n",
                PrintInfo(TwoTrackers));
        }

        [Fact]
        public void FieldArgumentsPrintOnlyThoseFieldsBareInProviderOrder()
        {
            // --MODEL matches case-insensitively, and the unknown argument is reported before any
            // field. Serial number precedes model although it was requested second.
            Assert.Equal("'bogus' is not a supported argument!\nIS5FF-1\nEye Tracker 5\n",
                PrintInfo(TwoTrackers, "--MODEL", "--serialnumber", "--bogus", "/loglevel=verbose"));
        }

        [Fact]
        public void NoTrackerConnectedIsReportedAtVerbose()
        {
            Assert.Equal("No eye tracker connected!\n", PrintInfo("", "/loglevel=verbose"));
        }

        private string PrintInfo(string trackers, params string[] args)
        {
            // The file is written to the working directory before anything else, and the using
            // block disposes the provider after printing.
            File.WriteAllText("tobii_trackers.txt", trackers);
            _argumentParser.ProcessArgs(args, out _);

            using (var streamEngineInfoProvider = new StreamEngineInfoProvider(_logger, _output, _argumentParser))
            {
                streamEngineInfoProvider.PrintInfo();
            }

            return _console.ToString();
        }
    }
}
