/*
 * Reply that lists document groups. A Result value, a description and the online user guide string
 * are attributes, and the groups sit under a GroupList wrapper element. If the groups are missing,
 * the list stays null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SupportDocumentsContract.DataTypes.GetSupportDocuments
{
    public sealed class SupportDocumentsResponse
    {
        [XmlAttribute(AttributeName = "result")]
        public Result Result;

        [XmlAttribute(AttributeName = "resultDescription")]
        public string ResultDescription;

        public List<Group> GroupList;

        [XmlAttribute(AttributeName = "onlineUserGuide")]
        public string OnlineUserGuide;
    }
}
