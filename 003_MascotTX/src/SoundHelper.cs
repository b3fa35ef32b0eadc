/*
 * Reads and sets the mute flag of the default multimedia output device through the Windows Core
 * Audio COM interfaces. GetMasterVolumeObject finds the default render endpoint, activates its
 * IAudioEndpointVolume, and releases the enumerator and the device itself. The two public methods
 * own the volume object it returns and release it in finally.
 */
using Mascot.Multimedia;
using System;
using System.Runtime.InteropServices;

namespace Mascot_TX
{
    public class SoundHelper
    {
        /// <summary>
        /// Returns null when no volume object is obtained; otherwise returns the endpoint's current
        /// mute state.
        /// </summary>
        public static bool? GetMasterVolumeMute()
        {
            IAudioEndpointVolume masterVol = null;
            try
            {
                masterVol = GetMasterVolumeObject();
                if (masterVol == null)
                {
                    return null;
                }
                return masterVol.GetMute();
            }
            finally { if (masterVol != null) Marshal.ReleaseComObject(masterVol); }
        }

        // Set the mute state of the default sound output device
        public static void SetMasterVolumeMute(bool isMuted)
        {
            IAudioEndpointVolume masterVol = null;
            try
            {
                masterVol = GetMasterVolumeObject();
                if (masterVol == null)
                {
                    return;
                }
                // Guid.Empty passes no event context along with the mute change.
                masterVol.SetMute(isMuted, Guid.Empty);
            }
            finally { if (masterVol != null) Marshal.ReleaseComObject(masterVol); }
        }

        private static IAudioEndpointVolume GetMasterVolumeObject()
        {
            IMMDeviceEnumerator deviceEnumerator = null;
            IMMDevice speakers = null;
            try
            {
                deviceEnumerator = (IMMDeviceEnumerator)(new MMDeviceEnumerator());

                deviceEnumerator.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eMultimedia, out speakers);

                // The interface ID comes from the GUID declared on the IAudioEndpointVolume type.
                var IID_IAudioEndpointVolume = typeof(IAudioEndpointVolume).GUID;

                speakers.Activate(ref IID_IAudioEndpointVolume, 0, IntPtr.Zero, out object o);

                return (IAudioEndpointVolume)o;
            }
            finally
            {
                // The activated volume object is not released here because it is handed to the
                // caller.
                if (speakers != null) Marshal.ReleaseComObject(speakers);
                if (deviceEnumerator != null) Marshal.ReleaseComObject(deviceEnumerator);
            }
        }
    }
}
