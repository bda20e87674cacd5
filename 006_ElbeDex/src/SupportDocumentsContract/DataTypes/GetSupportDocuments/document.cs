/*
 * One document entry for XmlSerializer. Language, display name and an integer order are
 * attributes, and the files go under a FileList wrapper element with one File child per entry.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SupportDocumentsContract.DataTypes.GetSupportDocuments
{
    public sealed class Document
    {
        [XmlAttribute(AttributeName = "lang")]
        public string Language { get; set; }

        [XmlAttribute(AttributeName = "displayName")]
        public string DisplayName { get; set; }

        [XmlAttribute(AttributeName = "order")]
        public int Order { get; set; }

        public List<File> FileList { get; set; }
    }
}
