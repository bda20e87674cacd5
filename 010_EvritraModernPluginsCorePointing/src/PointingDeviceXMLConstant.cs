/*
 * Internal tag names that match the element and attribute names SettingList and Setting produce
 * through their XML serialization attributes.
 */
namespace Evritra.Modern.Plugins.Core.PointingDeviceContracts
{
    internal class PointingDeviceXMLConstant
    {
        public const string tagSettingList = "SettingList";
        public const string tagSetting = "Setting";
        public const string tagKey = "key";
        public const string tagEnabled = "enabled";
        public const string tagErrorCode = "errorCode";
    }
}
