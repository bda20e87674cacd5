/*
 * XML shape of a request that names an action and its parameter, both carried as the attributes
 * actionName and actionParam.
 */
using System.Xml.Serialization;
namespace SecurityCenterContract.DataTypes.DoMcAfeeActions
{
    public sealed class DoMcAfeeActionsRequest
    {
        [XmlAttribute("actionName")]
        public string ActionName { get; set; }

        [XmlAttribute("actionParam")]
        public string ActionParam { get; set; }
    }
}
