// Stand-in for the plug-in host's client SDK: a request to a contract, as the host hands it to a plug-in.
using System.Xml.Serialization;

namespace Evritra.Modern.ImController.ImClient.Models
{
    [XmlRoot("ContractRequest")]
    public class ContractRequest
    {
        public ContractRequest()
        {
        }

        public ContractRequest(string contractName, string commandName, string parameter)
        {
            Name = contractName;
            Command = new ContractCommandRequest { Name = commandName, Parameter = parameter, RequestType = "sync" };
        }

        [XmlAttribute("pluginName")]
        public string PluginName { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlElement("Command")]
        public ContractCommandRequest Command { get; set; }
    }

    public class ContractCommandRequest
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("requestType")]
        public string RequestType { get; set; }

        [XmlElement("Parameter")]
        public string Parameter { get; set; }
    }
}
