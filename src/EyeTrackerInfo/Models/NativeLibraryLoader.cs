/*
 * Loads the native eye-tracking library from the folder that matches the process architecture, and
 * frees it again on explicit disposal. Program calls Load before it creates
 * StreamEngineInfoProvider, whose constructor already calls the native API, and disposes this
 * loader last.
 */
using System;
using System.Runtime.InteropServices;
using Briteza.EyeTrackerInfo.Utils;

namespace Briteza.EyeTrackerInfo.Models
{
    internal class NativeLibraryLoader : DisposableBase
    {
        private const string StreamEngineDllName = "tobii_stream_engine.dll";
        private const string NativeLibsPath = "NativeLibs";
        private const string NativeLibsX86Path = "NativeLibs/x86";
        private const string NativeLibsX64Path = "NativeLibs/x64";

        private readonly Logger _logger;

        private IntPtr _streamEngineDllHandle;

        public NativeLibraryLoader(Logger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Logs the reason and returns false on any platform other than Windows, on a process
        /// architecture other than x86 or x64 (for example Arm64), or when LoadLibrary returns a
        /// zero handle. A return of true means _streamEngineDllHandle holds a live handle.
        /// </summary>
        public bool Load()
        {
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                _logger.Error("This tool is only supported on Windows!");
                return false;
            }

            var processArchitecture = RuntimeInformation.ProcessArchitecture;

            if (processArchitecture == Architecture.X86)
            {
                _logger.Info("Loading native libraries (x86).");
                _streamEngineDllHandle = NativeMethods.LoadLibrary($"{NativeLibsX86Path}/{StreamEngineDllName}");
            }
            else if (processArchitecture == Architecture.X64)
            {
                _logger.Info("Loading native libraries (x64).");
                _streamEngineDllHandle = NativeMethods.LoadLibrary($"{NativeLibsX64Path}/{StreamEngineDllName}");
            }
            else
            {
                _logger.Error($"'{processArchitecture}' is not a supported CPU architecture!");
                return false;
            }

            if (_streamEngineDllHandle == IntPtr.Zero)
            {
                _logger.Error($"Failed to load native library! Win32 error code: {Marshal.GetLastWin32Error()}");
                return false;
            }

            return true;
        }

        protected override void Dispose(bool disposeManaged)
        {
            base.Dispose(disposeManaged);

            // The finalizer path (disposeManaged false) does not free the library; only an
            // explicit Dispose does.
            if (!disposeManaged)
                return;

            UnloadNativeLibs();
        }

        private void UnloadNativeLibs()
        {
            // A zero handle means Load failed or never ran, so there is nothing to free.
            if (_streamEngineDllHandle == IntPtr.Zero)
                return;

            _logger.Info("Unloading native libraries.");

            if (NativeMethods.FreeLibrary(_streamEngineDllHandle)) return;

            _logger.Error("Failed to unload native libraries.");
        }
    }
}
