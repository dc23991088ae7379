/*
 * Declares cdecl P/Invoke bindings to the native stream engine library for reading eye tracker
 * details. A caller creates an API handle, lists local device URLs with it, opens a device from
 * one URL, and reads its info into tobii_device_info_t. It then destroys the device before the API
 * handle. The two public wrappers hide native parameters that callers never vary.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace BritezaEyeTrackerInfo.Interops
{
    internal static class Interop
    {
        private const string StreamEngineDllName = "tobii_stream_engine";

        public enum tobii_field_of_use_t
        {
            TOBII_FIELD_OF_USE_INTERACTIVE = 1
        }

        /// <summary>
        /// Cdecl matches the native callback convention, and each url arrives as an ANSI C string
        /// that is converted to a managed string on every call.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void tobii_device_url_receiver_t(
            [MarshalAs(UnmanagedType.LPStr)] string url,
            IntPtr user_data);

        public static tobii_error_t tobii_api_create(out IntPtr api)
        {
            // Null allocator and logger pointers are passed to the native create call.
            return tobii_api_create(out api, IntPtr.Zero, IntPtr.Zero);
        }

        [DllImport(StreamEngineDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern tobii_error_t tobii_api_destroy(IntPtr api);

        public static tobii_error_t tobii_enumerate_local_device_urls(IntPtr api, out List<string> urls)
        {
            var receivedUrls = new List<string>();
            // The lambda captures the list, so each native callback appends one URL in the order
            // the library reports it.
            tobii_device_url_receiver_t receiver = (url, userData) => receivedUrls.Add(url);

            var error = tobii_enumerate_local_device_urls(api, receiver, IntPtr.Zero);
            // This keeps the delegate reachable until the native call returns; otherwise the
            // collector could reclaim it mid-enumeration and leave the library calling a dead
            // function pointer.
            GC.KeepAlive(receiver);

            urls = receivedUrls;
            return error;
        }

        [DllImport(StreamEngineDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern tobii_error_t tobii_device_create(
            IntPtr api,
            [MarshalAs(UnmanagedType.LPStr)] string url,
            tobii_field_of_use_t field_of_use,
            out IntPtr device);

        [DllImport(StreamEngineDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern tobii_error_t tobii_get_device_info(IntPtr device, out tobii_device_info_t device_info);

        [DllImport(StreamEngineDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern tobii_error_t tobii_device_destroy(IntPtr device);

        [DllImport(StreamEngineDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern tobii_error_t tobii_api_create(
            out IntPtr api,
            IntPtr custom_alloc,
            IntPtr custom_log);

        [DllImport(StreamEngineDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern tobii_error_t tobii_enumerate_local_device_urls(
            IntPtr api,
            tobii_device_url_receiver_t receiver,
            IntPtr user_data);
    }
}
