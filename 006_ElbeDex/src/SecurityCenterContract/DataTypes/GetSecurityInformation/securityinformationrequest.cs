/*
 * Request sent as XML with one filter attribute, a bit mask built from SecurityInformationFilter
 * values.
 */
using System.Xml.Serialization;

namespace SecurityCenterContract.DataTypes.GetSecurityInformation
{
    public sealed class SecurityInformationRequest
    {
        [XmlAttribute(AttributeName = "filter")]
        public ushort Filter;
    }
}
