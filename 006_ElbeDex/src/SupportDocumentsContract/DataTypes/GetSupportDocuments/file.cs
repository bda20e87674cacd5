/*
 * One file entry with a label, a protection flag and a launch target, all stored as attributes. A
 * missing isProtected reads as false.
 */
using System.Xml.Serialization;

namespace SupportDocumentsContract.DataTypes.GetSupportDocuments
{
    public sealed class File
    {
        [XmlAttribute(AttributeName = "label")]
        public string Label { get; set; }

        [XmlAttribute(AttributeName = "isProtected")]
        public bool IsProtected { get; set; }

        [XmlAttribute(AttributeName = "launchFile")]
        public string LaunchFile { get; set; }
    }
}
