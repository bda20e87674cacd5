/*
 * Internal string constants whose text matches the XmlEnum names of the XMLErrorCodeType members.
 */
namespace Evritra.Modern.Plugins.Core.PointingDeviceContracts
{
    internal static class ErrorCodeConstString
    {
        public const string True = "True";
        public const string False = "False";
        public const string NoCapability = "NoCapability";
    }
}
