/*
 * Pairs a key attribute with a value written as element text. The parameterless constructor starts
 * both empty, while the two-argument one stores whatever it receives, null included.
 */
#pragma warning disable 1591

namespace Evritra.Modern.Contracts.Hardwareinfo
{
using System.Xml.Serialization;

[System.Xml.Serialization.XmlRootAttribute("Info")]
public sealed class Info
{
	public Info()
	{
		Key = string.Empty;
		Value = string.Empty;
	}

	public Info(string key, string value)
	{
		Key = key;
		Value = value;
	}
	
	[XmlAttribute("key")]
	public string Key {get; set;}

	[XmlText]
	public string Value {get; set;}
}

}
#pragma warning restore 1591
