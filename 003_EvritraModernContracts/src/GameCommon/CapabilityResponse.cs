/*
 * Carries a capability set as XML. Known capabilities live as bits in Capabilities, and unknown
 * keys live as entries in capabilityList. XmlCapabilityListDoNotUse converts between these and a
 * CapabilityList of key/value Capability elements by matching keys against CapabilityType's
 * XmlEnum names.
 */
#pragma warning disable 1591

namespace Evritra.Modern.Contracts.GameCommon
{
using System;
using System.Xml.Serialization;
using Evritra.Modern.Contracts.GameUserCommon;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

[System.Xml.Serialization.XmlRootAttribute("Capability")]
public sealed class Capability
{
	public Capability()
	{
		Key = string.Empty;
		Value = string.Empty;
	}
	
	[XmlAttribute("key")]
	public string Key {get; set;}

	[XmlText]
	public string Value {get; set;}
}

[System.Xml.Serialization.XmlRootAttribute("CapabilityResponse", Namespace = null)]
public sealed class CapabilityResponse
{
    /// <summary>
    /// Holds entries whose key matched no CapabilityType member; the setter appends to it and never
    /// clears it.
    /// </summary>
    [XmlIgnore]
    public List<Capability> capabilityList;

    public CapabilityResponse()
    {
        capabilityList = new List<Capability>();
    }
	[XmlIgnore]
	public CapabilityType Capabilities{get; set;}

	[XmlElement("ReserveInformation")]
	public ReservedInformation reservedInformation {set;get;}


	[XmlArray("CapabilityList")]
	[XmlArrayItem("Capability", typeof(Capability))]
	public Capability[] XmlCapabilityListDoNotUse
	{
		get
		{
			List<Capability> capabilityTemplist = new List<Capability>();
			// Enum.GetValues returns members in ascending value order, so flag entries come out
			// sorted by bit, each with the value true.
			foreach (var temp in Enum.GetValues(typeof(CapabilityType)) )
			{
				if ((this.Capabilities & (CapabilityType)(temp)) != 0)
				{
					var fieldName = typeof(CapabilityType).GetMember(temp.ToString()).FirstOrDefault();
					var valueAttribute = fieldName?.GetCustomAttribute<XmlEnumAttribute>();
					string key = valueAttribute == null?temp.ToString():valueAttribute.Name;

					capabilityTemplist.Add(new Capability() { Key = key.ToString(), Value = System.Boolean.TrueString.ToLower()});
				}

			}
			// Capability does not override Equals, so Union compares references and in effect
			// appends the flag entries after the unknown ones. Two entries with the same key are
			// both kept.
			return this.capabilityList.Union(capabilityTemplist).ToList<Capability>().ToArray();
		}
		set
		{
			if (value == null)
			{
				throw new System.ArgumentNullException("XmlCapabilityListDoNotUse");
			}
			// An empty array clears all flags and returns at once; capabilityList keeps any
			// earlier entries.
			if (value.Count() <= 0)
			{
				this.Capabilities = CapabilityType.None;
				return;
			}
			this.Capabilities = CapabilityType.None;
			Array values = Enum.GetValues(typeof(CapabilityType));
			foreach (Capability temp in value)
			{
				bool flagfind = false;
				foreach (var valuetemp in values)
				{
					var fieldName = typeof(CapabilityType).GetMember(valuetemp.ToString()).FirstOrDefault();
					var valueAttribute = fieldName?.GetCustomAttribute<XmlEnumAttribute>();
					string key = valueAttribute == null?valuetemp.ToString():valueAttribute.Name;
					if (temp.Key == key)
					{
						flagfind = true;
						// Matching is exact and case-sensitive. For key Fanfeature, true sets bit
						// 524288 and false clears it. Any other text, such as True, leaves the bit
						// unchanged and is not stored in capabilityList.
						if (temp.Value == System.Boolean.TrueString.ToLower())
						{
							this.Capabilities |= (CapabilityType)valuetemp;
							break;
						}
						if (temp.Value == System.Boolean.FalseString.ToLower())
						{
							this.Capabilities = this.Capabilities & ~(CapabilityType)valuetemp;
							break;
						}

						break;
					}
				}
				if (!flagfind)
				{					
					this.capabilityList.Add(new Capability() { Key = temp.Key, Value = temp.Value });					
				}
			}

		}
	}

}

}
#pragma warning restore 1591
