/*
 * Carries one string written as the Switch attribute of a SwitchSetting element; a null value
 * writes no attribute.
 */
#pragma warning disable 1591

namespace Evritra.Modern.Contracts.GameCommon
{
using System.Diagnostics;
using System.Xml.Serialization;
using Evritra.Modern.Contracts.GameUserCommon;

[System.Xml.Serialization.XmlRootAttribute("SwitchSetting", Namespace = null)]
public sealed class SwitchSetting
{
    [XmlAttribute("Switch")]
    public string Switch { get; set; }
}
}
#pragma warning restore 1591
