// Stand-in for the maker's camera contracts: camera settings requests and answers, and the capability answer.
using System.Collections.Generic;

namespace Evritra.Multimedia.Contracts.Camera
{
    public class CameraRequest
    {
        public List<CameraSettingList> CameraSettingList { get; set; } = new List<CameraSettingList>();
    }

    public class CameraResponse
    {
        public List<SettingList> SettingList { get; set; } = new List<SettingList>();

        public List<CameraSettingList> CameraSettingList { get; set; } = new List<CameraSettingList>();
    }

    public class CameraSettingList
    {
        public List<Camera> Camera { get; set; } = new List<Camera>();
    }

    public class Camera
    {
        public string Location { get; set; }

        public List<Setting> Setting { get; set; } = new List<Setting>();
    }

    public class SettingList
    {
        public List<Setting> Setting { get; set; } = new List<Setting>();
    }

    public class Setting
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }

    public class CapabilityResponse
    {
        public List<CapabilityList> CapabilityList { get; set; } = new List<CapabilityList>();
    }

    public class CapabilityList
    {
        public List<Capability> Capability { get; set; } = new List<Capability>();
    }

    public class Capability
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
