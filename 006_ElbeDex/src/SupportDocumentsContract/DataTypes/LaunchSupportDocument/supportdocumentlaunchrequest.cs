/*
 * Request to open one document, identified by its launchFile attribute, sent together with a
 * RequestType value.
 */
using System.Xml.Serialization;

namespace SupportDocumentsContract.DataTypes.LaunchSupportDocument
{
    public sealed class SupportDocumentLaunchRequest
    {
        [XmlAttribute(AttributeName = "requestType")]
        public RequestType RequestType;

        [XmlAttribute(AttributeName = "launchFile")]
        public string LaunchFile;
    }
}
