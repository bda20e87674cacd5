/*
 * XML reply to a launch request, with a LaunchAppStatus value and an error message as attributes.
 * An unknown status name fails deserialization.
 */
using System.Xml.Serialization;

namespace SecurityCenterContract.DataTypes.LaunchApplication
{
    public sealed class LaunchApplicationResponse
    {
        [XmlAttribute("status")]
        public LaunchAppStatus Status { get; set; }

        [XmlAttribute("errorMessage")]
        public string ErrorMessage { get; set; }
    }
}
