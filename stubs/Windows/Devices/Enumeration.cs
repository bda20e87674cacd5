// Stand-in for the Windows Runtime's device enumeration (Windows.Devices.Enumeration): the video capture
// devices are this machine's plug-and-play camera and image devices (WMI Win32_PnPEntity). The model of those
// devices knows no enclosure, so EnclosureLocation is null, as for an external camera.
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading.Tasks;

namespace Windows.Devices.Enumeration
{
    public enum DeviceClass
    {
        All,
        AudioCapture,
        AudioRender,
        PortableStorageDevice,
        VideoCapture,
        ImageScanner,
        Location
    }

    public enum Panel
    {
        Unknown,
        Front,
        Back,
        Top,
        Bottom,
        Left,
        Right
    }

    public class EnclosureLocation
    {
        public Panel Panel { get; set; }
    }

    public class DeviceInformation
    {
        public string Id { get; private set; }

        public string Name { get; private set; }

        public EnclosureLocation EnclosureLocation { get; private set; }

        public static Task<DeviceInformationCollection> FindAllAsync(DeviceClass deviceClass)
        {
            return Task.Run(() =>
            {
                var guids = deviceClass == DeviceClass.VideoCapture
                    ? new[] { "{ca3e7ab9-b4c3-4ae6-8251-579ef933890f}", "{6bdd1fc6-810f-11d0-bec7-08002be2092f}" }
                    : new string[0];
                using (var searcher = new ManagementObjectSearcher("select * from Win32_PnPEntity"))
                {
                    return new DeviceInformationCollection(searcher.Get().Cast<ManagementObject>()
                        .Where(o => guids.Contains((string)o["ClassGuid"]))
                        .Select(o => new DeviceInformation { Id = (string)o["DeviceID"], Name = (string)o["Name"] }).ToList());
                }
            });
        }
    }

    public class DeviceInformationCollection : List<DeviceInformation>
    {
        internal DeviceInformationCollection(IEnumerable<DeviceInformation> items) : base(items)
        {
        }
    }
}
