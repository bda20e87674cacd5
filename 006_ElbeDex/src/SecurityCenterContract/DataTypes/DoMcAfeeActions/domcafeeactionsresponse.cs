/*
 * XML shape of an action's outcome: a result flag and a message, both read from attributes on one
 * element.
 */
using System.Xml.Serialization;

namespace SecurityCenterContract.DataTypes.DoMcAfeeActions
{
    public sealed class DoMcAfeeActionsResponse
    {
        [XmlAttribute("result")]
        public bool Result { get; set; }

        [XmlAttribute("message")]
        public string Message { get; set; }
    }
}
