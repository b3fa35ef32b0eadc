/*
 * Loads a native library at runtime and reads a dictionary of animation images from it through an
 * exported function. GetAnimation_Dll runs the sequence. LoadDll stores the module handle in the
 * shared DllHandle field, and the GetImages property resolves the export against that handle. The
 * returned pointer is turned back into a GCHandle to reach the managed dictionary, and FreeDll
 * releases the library and clears the field. The export properties need LoadDll to have succeeded
 * first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Mascot_TX
{
    public class ImageDllHelper
    {
        /// <summary>
        /// This module handle is shared by all members, and IntPtr.Zero means no library is loaded,
        /// which both export properties check before resolving.
        /// </summary>
        private IntPtr DllHandle = IntPtr.Zero;

        public delegate string GetNameProc();
        /// <summary>
        /// The export returns through its out parameter a pointer that GetAnimation_Dll treats as a
        /// GCHandle to a managed object.
        /// </summary>
        public delegate bool GetImagesProc(out IntPtr images);

        /// <summary>
        /// Each read resolves the export again and builds a new delegate. It throws if no library
        /// is loaded or the export is absent.
        /// </summary>
        private GetNameProc GetName
        {
            get
            {
                if (DllHandle == IntPtr.Zero)
                {
                    throw (new Exception("The library is not loaded."));
                }

                IntPtr nativeFunctionPointer = WinApiHelper.GetProcAddress(DllHandle, "GetName");
                if (nativeFunctionPointer == IntPtr.Zero)
                {
                    throw (new Exception("The library is not valid."));
                }

                return Marshal.GetDelegateForFunctionPointer<GetNameProc>(nativeFunctionPointer);
            }
        }

        private GetImagesProc GetImages
        {
            get
            {
                if (DllHandle == IntPtr.Zero)
                {
                    throw (new Exception("The library is not loaded."));
                }

                IntPtr nativeFunctionPointer = WinApiHelper.GetProcAddress(DllHandle, "GetImages");
                if (nativeFunctionPointer == IntPtr.Zero)
                {
                    throw (new Exception("The library is not valid."));
                }

                return Marshal.GetDelegateForFunctionPointer<GetImagesProc>(nativeFunctionPointer);
            }
        }

        public bool LoadDll(String DllPath)
        {
            try
            {
                DllHandle = WinApiHelper.LoadLibrary(DllPath);
                // The error code is read straight after the load call so nothing else can replace
                // it, and it appears only in the exception text, in hex.
                var error_code = Marshal.GetLastWin32Error().ToString("X");
                if (DllHandle == IntPtr.Zero)
                {
                    throw new Exception("The library is loaded fail." + "\nPath: " + DllPath + "\nLast Error: 0x" + error_code);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as false instead of propagating.
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return false;
        }

        /// <summary>
        /// Frees the handle it is given, then clears the DllHandle field whichever handle that was.
        /// </summary>
        public bool FreeDll(IntPtr DllHandle)
        {
            try
            {
                WinApiHelper.FreeLibrary(DllHandle);
                this.DllHandle = IntPtr.Zero;
                return true;
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
            }
            return false;
        }

        public Dictionary<String, Object> GetAnimation_Dll(String dllPath)
        {
            var images = new Dictionary<String, Object>();

            try
            {
                // A load failure returns null. A failure later in the method returns the
                // dictionary variable as it stands, which is the empty one created above unless
                // the cast has already replaced it.
                if (!LoadDll(dllPath))
                    return null;

                IntPtr _images;
                bool success_get_images = GetImages(out _images);
                if (!success_get_images)
                {
                    throw new Exception("Get Images Fail");
                }
                // Target is read before Free because the handle can't be used after it is freed.
                // The as-cast gives null if the target is some other type.
                GCHandle imagesHandle = (GCHandle)_images;
                images = imagesHandle.Target as Dictionary<String, Object>;
                imagesHandle.Free();
                FreeDll(DllHandle);
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, System.Reflection.MethodBase.GetCurrentMethod());
                // A step after LoadDll threw, so the loaded library is freed here.
                FreeDll(DllHandle);
            }

            return images;
        }
    }
}
