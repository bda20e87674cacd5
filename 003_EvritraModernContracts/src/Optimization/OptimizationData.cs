namespace Evritra.Modern.Contracts.Optimization
{
    using System.Xml.Serialization;
    using Evritra.Modern.Contracts.GameCommon;

    /// <summary>The ids of the running game's processes (key "GameProcessId"), which a release leaves alone.</summary>
    [XmlRoot(ElementName = "GameProcessIds", Namespace = null)]
    public sealed class GameProcessIds
    {
        [XmlArray("GamingCommonList")]
        [XmlArrayItem("GamingCommonListItem", typeof(GamingCommonListItem))]
        public GamingCommonListItem[] GamingCommonListItem;
    }

    /// <summary>Processes to add to or delete from the auto-close list (key "Path").</summary>
    [XmlRoot(ElementName = "AutoListProcess", Namespace = null)]
    public sealed class AutoListProcess
    {
        [XmlArray("GamingCommonList")]
        [XmlArrayItem("GamingCommonListItem", typeof(GamingCommonListItem))]
        public GamingCommonListItem[] GamingCommonListItem;
    }

    /// <summary>The running processes, one item list each (OptimizationString keys).</summary>
    [XmlRoot(ElementName = "ProcessRunning", Namespace = null)]
    public sealed class ProcessRunning
    {
        [XmlArray("GamingCommonMultipleList")]
        [XmlArrayItem("GamingCommonMultipleListItem", typeof(GamingCommonMultipleListItem))]
        public GamingCommonMultipleListItem[] GamingCommonMultipleListItem;
    }

    /// <summary>The processes of the auto-close list, one item list each (OptimizationString keys).</summary>
    [XmlRoot(ElementName = "ProcessInAutoList", Namespace = null)]
    public sealed class ProcessInAutoList
    {
        [XmlArray("GamingCommonMultipleList")]
        [XmlArrayItem("GamingCommonMultipleListItem", typeof(GamingCommonMultipleListItem))]
        public GamingCommonMultipleListItem[] GamingCommonMultipleListItem;
    }
}
