/*
 * Selects which device fields to print. Each field owns one bit, so choices combine with bitwise
 * OR, and Empty, which is zero, selects none.
 */
using System;

namespace Briteza.EyeTrackerInfo.Models
{
    [Flags]
    internal enum DeviceInfo
    {
        Empty = 0,
        Url = 1 << 0,
        SerialNumber = 1 << 1,
        FirmwareVersion = 1 << 2,
        Generation = 1 << 3,
        Model = 1 << 4,
        RuntimeBuildVersion = 1 << 5,
        IntegrationId = 1 << 6,
        IntegrationType = 1 << 7,
        LotId = 1 << 8,
        HardwareCalibrationVersion = 1 << 9,
        HardwareCalibrationDate = 1 << 10,
        All = 1 << 11
    }
}
