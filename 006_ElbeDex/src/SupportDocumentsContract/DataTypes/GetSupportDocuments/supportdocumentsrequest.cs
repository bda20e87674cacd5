/*
 * Request for the documents list, sent as two attributes: a RequestType value and the UI language.
 * Both are public fields, which XmlSerializer maps the same way as properties.
 */
using System.Xml.Serialization;

namespace SupportDocumentsContract.DataTypes.GetSupportDocuments
{
    public sealed class SupportDocumentsRequest
    {
        [XmlAttribute(AttributeName = "requestType")]
        public RequestType RequestType;

        [XmlAttribute(AttributeName = "uiLang")]
        public string UiLanguage;
    }
}
