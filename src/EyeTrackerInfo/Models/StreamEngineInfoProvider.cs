/*
 * Queries the first connected eye tracker through the native interop API and prints the fields
 * that ArgumentParser selected. The constructor creates the API context. PrintInfo enumerates
 * device URLs, creates a device context for the first URL, reads its device info and prints it.
 * Dispose destroys the device context before the API context. Native errors are logged rather than
 * thrown, so a failed step leaves the rest of the output unprinted while PrintInfo still returns
 * normally.
 */
using System;
using Briteza.EyeTrackerInfo.Utils;
using BritezaEyeTrackerInfo.Interops;

namespace Briteza.EyeTrackerInfo.Models
{
    internal class StreamEngineInfoProvider : DisposableBase
    {
        private readonly Logger _logger;
        private readonly Output _output;
        private readonly ArgumentParser _argumentParser;

        /// <summary>
        /// Native handles owned by this object; Dispose releases each one only when it is non-zero.
        /// </summary>
        private IntPtr _apiContext;
        private IntPtr _deviceContext;

        public StreamEngineInfoProvider(Logger logger, Output output, ArgumentParser argumentParser)
        {
            _logger = logger;
            _output = output;
            _argumentParser = argumentParser;

            // Program constructs this only after NativeLibraryLoader.Load succeeds, because this
            // call already reaches the native API.
            Initialize();
        }

        public void PrintInfo()
        {
            try
            {
                // Print URL
                var error = Interop.tobii_enumerate_local_device_urls(
                    _apiContext,
                    out var deviceUrls);

                if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
                {
                    _logger.Error($"Failed to get list of connected eye trackers! Error = {error}");
                    return;
                }

                // An empty list is reported only through Info, so at any level other than Verbose
                // the tool prints nothing at all.
                if (deviceUrls.Count == 0)
                {
                    _logger.Info("No eye tracker connected!");
                    return;
                }

                // When several trackers are connected, only the first enumerated URL is used.
                var deviceUrl = deviceUrls[0];

                // The URL is printed before the device is created, so it still appears if device
                // creation or the info query fails later. As with the fields below, a label is
                // added only when the selection covers DeviceInfo.All.
                if (_argumentParser.HasArgument(DeviceInfo.Url))
                    _output.WriteLine(_argumentParser.HasArgument(DeviceInfo.All)
                        ? $"Connected eye tracker: {deviceUrl}"
                        : deviceUrl);

                // Initialize device
                error = Interop.tobii_device_create(
                    _apiContext,
                    deviceUrl,
                    Interop.tobii_field_of_use_t.TOBII_FIELD_OF_USE_INTERACTIVE,
                    out _deviceContext);

                if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
                {
                    _logger.Error($"Failed to initialize connected eye tracker ({deviceUrl})! Error = {error}");
                }

                // Print device info
                error = Interop.tobii_get_device_info(_deviceContext, out var deviceInfo);

                // Without device info, nothing beyond the URL is printed.
                if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
                {
                    _logger.Error($"Failed to get device information! Error = {error}");
                    return;
                }

                PrintDeviceInfo(deviceInfo);
            }
            catch (Exception exception)
            {
                _logger.Error("Failed to print eye tracker info!", exception);
            }
        }

        protected override void Dispose(bool disposeManaged)
        {
            base.Dispose(disposeManaged);

            if (!disposeManaged)
                return;

            // Device and API are released in separate try blocks, so an exception while destroying
            // the device still lets the API context be destroyed. The device goes first because it
            // was created from that API context.
            try
            {
                if (_deviceContext != IntPtr.Zero)
                {
                    var error = Interop.tobii_device_destroy(_deviceContext);

                    if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
                    {
                        _logger.Error($"Failed to dispose of the device! Error = {error}");
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.Error("Failed to dispose StreamEngine device!", exception);
            }

            try
            {
                if (_apiContext != IntPtr.Zero)
                {
                    var error = Interop.tobii_api_destroy(_apiContext);

                    if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
                    {
                        _logger.Error($"Failed to dispose of the StreamEngine API! Error = {error}");
                    }
                }
            }
            catch (Exception exception)
            {
                _logger.Error("Failed to dispose StreamEngine API!", exception);
            }
        }

        private void Initialize()
        {
            try
            {
                // Failures are only logged, not thrown, so construction always completes and
                // Program still calls PrintInfo afterwards.
                var error = Interop.tobii_api_create(out _apiContext);

                if (error != tobii_error_t.TOBII_ERROR_NO_ERROR)
                {
                    _logger.Error($"Failed to initialize StreamEngine API! Error = {error}");
                }
            }
            catch (Exception exception)
            {
                _logger.Error("Failed to get eye tracker information!", exception);
            }
        }

        /// <summary>
        /// Prints each selected field on its own line in this fixed order, whatever order the
        /// arguments came in. For example '--lotid --model' prints the model first and the lot ID
        /// second, both as bare values. When the selection covers DeviceInfo.All, each line gets a
        /// readable label instead.
        /// </summary>
        private void PrintDeviceInfo(tobii_device_info_t deviceInfo)
        {
            if (_argumentParser.HasArgument(DeviceInfo.SerialNumber))
                _output.WriteLine(_argumentParser.HasArgument(DeviceInfo.All)
                    ? $"Serial number: {deviceInfo.serial_number}"
                    : deviceInfo.serial_number);

            if (_argumentParser.HasArgument(DeviceInfo.FirmwareVersion))
                _output.WriteLine(_argumentParser.HasArgument(DeviceInfo.All)
                    ? $"Firmware version: {deviceInfo.firmware_version}"
                    : deviceInfo.firmware_version);

            if (_argumentParser.HasArgument(DeviceInfo.Generation))
                _output.WriteLine(_argumentParser.HasArgument(DeviceInfo.All)
                    ? $"Generation: {deviceInfo.generation}"
                    : deviceInfo.generation);

            if (_argumentParser.HasArgument(DeviceInfo.Model))
                _output.WriteLine(_argumentParser.HasArgument(DeviceInfo.All)
                    ? $"Model: {deviceInfo.model}"
                    : deviceInfo.model);

            if (_argumentParser.HasArgument(DeviceInfo.RuntimeBuildVersion))
                _output.WriteLine(_argumentParser.HasArgument(DeviceInfo.All)
                    ? $"Runtime build version: {deviceInfo.runtime_build_version}"
                    : deviceInfo.runtime_build_version);

            if (_argumentParser.HasArgument(DeviceInfo.IntegrationId))
                _output.WriteLine(_argumentParser.HasArgument(DeviceInfo.All)
                    ? $"Integration ID: {deviceInfo.integration_id}"
                    : deviceInfo.integration_id);

            if (_argumentParser.HasArgument(DeviceInfo.IntegrationType))
                _output.WriteLine(_argumentParser.HasArgument(DeviceInfo.All)
                    ? $"Integration type: {deviceInfo.integration_type}"
                    : deviceInfo.integration_type);

            if (_argumentParser.HasArgument(DeviceInfo.LotId))
                _output.WriteLine(_argumentParser.HasArgument(DeviceInfo.All)
                    ? $"Lot ID: {deviceInfo.lot_id}"
                    : deviceInfo.lot_id);

            if (_argumentParser.HasArgument(DeviceInfo.HardwareCalibrationVersion))
                _output.WriteLine(_argumentParser.HasArgument(DeviceInfo.All)
                    ? $"Hardware calibration version: {deviceInfo.hw_calibration_version}"
                    : deviceInfo.hw_calibration_version);

            if (_argumentParser.HasArgument(DeviceInfo.HardwareCalibrationDate))
                _output.WriteLine(_argumentParser.HasArgument(DeviceInfo.All)
                    ? $"Hardware calibration date: {deviceInfo.hw_calibration_date}"
                    : deviceInfo.hw_calibration_date);
        }
    }
}
