/*
 * Pairs a key, written as the key attribute, with a value written as element text; a new instance
 * starts with both empty.
 */
#pragma warning disable 1591

namespace Evritra.Modern.Contracts.GameCommon
{
using System.Xml.Serialization;
using Evritra.Modern.Contracts.GameUserCommon;

[System.Xml.Serialization.XmlRootAttribute("Setting")]
public sealed class Setting
{
	public Setting()
	{
		Key = string.Empty;
		Value = string.Empty;
	}
	
	[XmlAttribute("key")]
	public string Key {get; set;}

	[XmlText]
	public string Value {get; set;}
}

}
#pragma warning restore 1591
