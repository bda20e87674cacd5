/*
 * Wraps an array of GamingCommonListItem entries, each written as a GamingCommonListItem element
 * inside one GamingCommonList element.
 */
#pragma warning disable 1591

namespace Evritra.Modern.Contracts.GameCommon
{
using System.Xml.Serialization;
using Evritra.Modern.Contracts.GameUserCommon;

[System.Xml.Serialization.XmlRootAttribute("GamingCommonMultipleListItem", Namespace = null)]
public sealed class GamingCommonMultipleListItem
{
    [XmlArray("GamingCommonList")]
    [XmlArrayItem("GamingCommonListItem", typeof (GamingCommonListItem))]
    public GamingCommonListItem[] GamingCommonListItem;
}
}
#pragma warning restore 1591
