/*
 * Serializes a Key and a Value as child elements in that order, both starting empty. It also
 * writes a class_id attribute that always reads "0"; its setter discards input, so a deserialized
 * item still reports "0".
 */
#pragma warning disable 1591

namespace Evritra.Modern.Contracts.GameCommon
{
using System.Xml.Serialization;
using Evritra.Modern.Contracts.GameUserCommon;

[System.Xml.Serialization.XmlRootAttribute("GamingCommonListItem", Namespace = null)]
public sealed class GamingCommonListItem
{
	public GamingCommonListItem()
	{
		Key = "";
		Value = "";
	}
	
	[XmlAttribute(AttributeName = "class_id")]
	public string class_id
	{
		get
		{
			return "0";
		}
		set
		{
		}
	}
	
	[XmlElement("Key", typeof(string), Order = 0)]
	public string Key {get; set;}

	[XmlElement("Value", typeof(string), Order = 1)]
	public string Value {get; set;}
	
}

}
#pragma warning restore 1591
