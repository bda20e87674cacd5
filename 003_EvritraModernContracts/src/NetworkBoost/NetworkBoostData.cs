namespace Evritra.Modern.Contracts.NetworkBoost
{
    using System.Xml.Serialization;
    using Evritra.Modern.Contracts.GameCommon;

    /// <summary>The processes using the network, one item list each (NetworkBoostString keys).</summary>
    [XmlRoot(ElementName = "NetUsingProcess", Namespace = null)]
    public sealed class NetUsingProcess
    {
        [XmlArray("GamingCommonMultipleList")]
        [XmlArrayItem("GamingCommonMultipleListItem", typeof(GamingCommonMultipleListItem))]
        public GamingCommonMultipleListItem[] GamingCommonMultipleListItem;
    }

    /// <summary>The processes of the network boost list, one item list each (NetworkBoostString keys).</summary>
    [XmlRoot(ElementName = "ProcessInNetBoostList", Namespace = null)]
    public sealed class ProcessInNetBoostList
    {
        [XmlArray("GamingCommonMultipleList")]
        [XmlArrayItem("GamingCommonMultipleListItem", typeof(GamingCommonMultipleListItem))]
        public GamingCommonMultipleListItem[] GamingCommonMultipleListItem;
    }

    /// <summary>Processes to add to or delete from the network boost list (key "ProcessPath").</summary>
    [XmlRoot(ElementName = "AcceProcess", Namespace = null)]
    public sealed class AcceProcess
    {
        [XmlArray("GamingCommonList")]
        [XmlArrayItem("GamingCommonListItem", typeof(GamingCommonListItem))]
        public GamingCommonListItem[] GamingCommonListItem;
    }
}
