// Stand-in for WMI's Win32_PnPEntity: the plug-and-play devices of this stand-in machine, a front and a rear
// integrated camera (Camera class) and a keyboard. The camera stand-ins (native layer, WinRT) enumerate these.
using System.Collections.Generic;

namespace System.Management
{
    internal sealed class Win32_PnPEntity : WmiClass
    {
        public const string CameraClassGuid = "{ca3e7ab9-b4c3-4ae6-8251-579ef933890f}";

        public override string Namespace => @"root\cimv2";

        public override IEnumerable<IDictionary<string, object>> Instances()
        {
            yield return Device("Integrated Camera", CameraClassGuid, "Camera", @"USB\VID_0000&PID_0001&MI_00\6&0000001&0&0000");
            yield return Device("Integrated Rear Camera", CameraClassGuid, "Camera", @"USB\VID_0000&PID_0002&MI_00\6&0000002&0&0000");
            yield return Device("HID Keyboard Device", "{4d36e96b-e325-11ce-bfc1-08002be10318}", "Keyboard", @"HID\VID_0000&PID_0003\7&0000003&0&0000");
        }

        private static IDictionary<string, object> Device(string name, string classGuid, string pnpClass, string deviceId)
        {
            return new Dictionary<string, object>
            {
                { "Name", name }, { "Caption", name }, { "ClassGuid", classGuid }, { "PNPClass", pnpClass },
                { "DeviceID", deviceId }, { "PNPDeviceID", deviceId }, { "Manufacturer", "Stand-in" }, { "Status", "OK" }
            };
        }
    }
}
