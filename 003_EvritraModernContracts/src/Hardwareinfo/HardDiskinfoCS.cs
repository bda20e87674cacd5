/*
 * Describes one hard disk by name, volume and type, all as strings, and writes them to XML only as
 * Info pairs under HarddiskList, keyed by "hddname", "hddvolume" and "hddtype". The getter leaves
 * out null values. The setter clears each property and then refills it from the first entry with
 * its key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.Hardwareinfo
{
	[XmlRoot(ElementName = "HardDiskinfoCS", Namespace = null)]
	public sealed class HardDiskinfoCS
	{
		[XmlIgnore]
		public string hddname { get; set; }

		[XmlIgnore]
		public string hddvolume { get; set; }

		[XmlIgnore]
		public string hddtype { get; set; }

		[XmlArray("HarddiskList")]
		[XmlArrayItem("Info", typeof(Info))]
		public Info[] XmlSettingListDoNotUse
		{
			get
			{
				List<Info> list = new List<Info>();
				if (this.hddname != null)
				{
					list.Add(new Info
					{
						Key = ContractConstants.Get.Keyhddname,
						Value = this.hddname.ToString()
					});
				}
				if (hddvolume != null)
				{
					list.Add(new Info
					{
						Key = ContractConstants.Get.Keyhddvolume,
						Value = hddvolume.ToString()
					});
				}
				if (this.hddtype != null)
				{
					list.Add(new Info
					{
						Key = ContractConstants.Get.Keyhddtype,
						Value = this.hddtype.ToString()
					});
				}
				return list.ToArray();
			}
			// A null array makes FirstOrDefault throw; an array without a key leaves that property
			// null, and an empty array clears all three.
			set
			{
				this.hddname = null;
				Info info = value.FirstOrDefault((Info setting) => setting.Key == ContractConstants.Get.Keyhddname);
				if (info != null)
				{
					this.hddname = info.Value;
				}
				this.hddvolume = null;
				Info info2 = value.FirstOrDefault((Info setting) => setting.Key == ContractConstants.Get.Keyhddvolume);
				if (info2 != null)
				{
					this.hddvolume = info2.Value;
				}
				this.hddtype = null;
				Info info3 = value.FirstOrDefault((Info setting) => setting.Key == ContractConstants.Get.Keyhddtype);
				if (info3 != null)
				{
					this.hddtype = info3.Value;
				}
			}
		}
	}
}
