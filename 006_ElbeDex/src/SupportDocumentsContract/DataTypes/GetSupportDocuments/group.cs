/*
 * A labelled group of documents. The list maps to a DocumentList wrapper element with one Document
 * child per entry.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SupportDocumentsContract.DataTypes.GetSupportDocuments
{
    public sealed class Group
    {
        public List<Document> DocumentList { get; set; }

        [XmlAttribute(AttributeName = "label")]
        public string Label { get; set; }
    }
}
