/*
 * Describes one disk as a single XML element, with every property written as an attribute.
 * GetDynamicInfoResponseCS2 carries an array of these under DiskList. capacity is an int, so its
 * attribute text must be an integer.
 */
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.Hardwareinfo
{
	[XmlRoot(ElementName="DiskInfo", Namespace=null)]
	public sealed class DiskInfo
	{
		[XmlAttribute("isSystemDisk")]
		public string isSystemDisk { get; set; }
		[XmlAttribute("capacity")]
		public int capacity { get; set; }
		[XmlAttribute("type")]
		public string type { get; set; }
		[XmlAttribute("hddname")]
		public string hddname { get; set; }
		[XmlAttribute("useddisk")]
		public string useddisk { get; set; }
		[XmlAttribute("diskUsage")]
		public string diskUsage { get; set; }
	}
}
