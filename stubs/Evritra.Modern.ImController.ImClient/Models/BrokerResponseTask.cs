// Stand-in for the plug-in host's client SDK: what a plug-in answers to a request.
using System.Xml.Serialization;

namespace Evritra.Modern.ImController.ImClient.Models
{
    [XmlRoot("BrokerResponseTask")]
    public class BrokerResponseTask
    {
        public bool IsComplete { get; set; }

        public int PercentageComplete { get; set; }

        public int KeepAliveMinutes { get; set; }

        public string StatusComment { get; set; }

        public ContractResponse ContractResponse { get; set; }

        public FailureData Error { get; set; }
    }

    public class ContractResponse
    {
        public string ContractVersion { get; set; }

        public ResponseData Response { get; set; }
    }

    public class ResponseData
    {
        public string DataType { get; set; }

        public string Data { get; set; }
    }

    public class FailureData
    {
        public int ErrorCode { get; set; }

        public string Message { get; set; }

        public string ResultCodeGroup { get; set; }

        public int ResultCode { get; set; }

        public string ResultDescription { get; set; }
    }
}
