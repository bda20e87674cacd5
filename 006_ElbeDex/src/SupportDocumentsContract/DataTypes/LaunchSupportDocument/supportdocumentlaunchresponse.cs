/*
 * Reply to a document launch request: a Result value and a description, both attributes on one
 * element.
 */
using System.Xml.Serialization;

namespace SupportDocumentsContract.DataTypes.LaunchSupportDocument
{
    public sealed class SupportDocumentLaunchResponse
    {
        [XmlAttribute(AttributeName = "result")]
        public Result Result;

        [XmlAttribute(AttributeName = "resultDescription")]
        public string ResultDescription;
    }
}
