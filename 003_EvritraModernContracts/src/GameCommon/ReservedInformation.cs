/*
 * Holds a single GUID string written as a GUID element. With IsNullable false, a null GUID is left
 * out instead of being written as nil.
 */
#pragma warning disable 1591

namespace Evritra.Modern.Contracts.GameCommon
{
using System.Xml.Serialization;
using Evritra.Modern.Contracts.GameUserCommon;

[System.Xml.Serialization.XmlRootAttribute("ReserveInformation", Namespace = null)]
public sealed class ReservedInformation
{
	[System.Xml.Serialization.XmlElementAttribute(ElementName = "GUID", Namespace = null, IsNullable = false)]
	public string GUID {get; set;}
}
}
#pragma warning restore 1591
