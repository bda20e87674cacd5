// Stand-in for the native camera layer: the cameras are this machine's plug-and-play camera and image devices
// (WMI Win32_PnPEntity); each keeps its privacy state (0 off, 1 on) in HKCU\Software\StandIn\NativeCamera,
// so the state outlives one process as a driver's does. Calls on a name that is no camera fail with -1.
using System.Linq;
using System.Management;
using Microsoft.Win32;

namespace Evritra.Multimedia.Native.Dispatch
{
    public class NativeCamera
    {
        private const string StateKey = @"Software\StandIn\NativeCamera";

        private static ManagementObject Find(string friendlyName)
        {
            using (var searcher = new ManagementObjectSearcher("select * from Win32_PnPEntity"))
            {
                return searcher.Get().Cast<ManagementObject>().FirstOrDefault(o =>
                    (string)o["Name"] == friendlyName &&
                    ((string)o["ClassGuid"] == "{ca3e7ab9-b4c3-4ae6-8251-579ef933890f}" || (string)o["ClassGuid"] == "{6bdd1fc6-810f-11d0-bec7-08002be2092f}"));
            }
        }

        public bool IsCamera(string friendlyName) => Find(friendlyName) != null;

        public string GetCameraProvider(string friendlyName) => (string)Find(friendlyName)?["Manufacturer"] ?? string.Empty;

        public string GetCameraHardwareId(string friendlyName) => (string)Find(friendlyName)?["DeviceID"] ?? string.Empty;

        public int SetPrivacy(string friendlyName, int state)
        {
            if (!IsCamera(friendlyName) || (state != 0 && state != 1))
                return -1;
            using (var key = Registry.CurrentUser.CreateSubKey(StateKey))
                key.SetValue(friendlyName, state, RegistryValueKind.DWord);
            return 0;
        }

        public int GetPrivacy(string friendlyName, ref int state)
        {
            if (!IsCamera(friendlyName))
                return -1;
            using (var key = Registry.CurrentUser.OpenSubKey(StateKey))
                state = (int)(key?.GetValue(friendlyName) ?? 0);
            return 0;
        }

        /// <summary>The driver's property sheet: there is no window to show here, so only the camera is checked.</summary>
        public int LaunchProperty(string friendlyName) => IsCamera(friendlyName) ? 0 : -1;
    }
}
