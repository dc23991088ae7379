/*
 * Managed mirror of the native device info struct that tobii_get_device_info fills. Fields are
 * laid out in declaration order as inline ANSI character buffers of 256 or 128 bytes, 2048 bytes
 * in all. Reordering or resizing any field shifts every later one and misreads the native data.
 */
using System.Runtime.InteropServices;

namespace BritezaEyeTrackerInfo.Interops
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct tobii_device_info_t
    {
        /// <summary>
        /// The string is read up to the first null within these 256 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string serial_number;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string model;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string generation;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string firmware_version;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string integration_id;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string hw_calibration_version;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string hw_calibration_date;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string lot_id;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string integration_type;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string runtime_build_version;
    }
}
