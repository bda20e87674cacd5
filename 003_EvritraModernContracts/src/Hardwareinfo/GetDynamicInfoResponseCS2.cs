/*
 * Packs dynamic usage values into Info key/value pairs under DynamicList in the same way as
 * GetDynamicInfoResponseCS, but under the XML root NewGetDynamicInfoResponseCS, and without
 * useddisk or disk usage entries. Per-disk details travel instead in the public disklist field as
 * DiskInfo elements under DiskList. Those details are written as DiskInfo attributes, not as Info
 * pairs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.Hardwareinfo
{
	[XmlRoot(ElementName = "NewGetDynamicInfoResponseCS", Namespace = null)]
	public sealed class GetDynamicInfoResponseCS2
	{
		[XmlIgnore]
		public string cpuusefrequency
		{
			get;
			set;
		}
		[XmlIgnore]
		public string gpuusefrequency
		{
			get;
			set;
		}
		[XmlIgnore]
		public string memoryused
		{
			get;
			set;
		}
		[XmlIgnore]
		public int? cpuUsage { get; set; }
		[XmlIgnore]
		public int? gpuUsage { get; set; }
		[XmlIgnore]
		public int? memoryUsage { get; set; }
		/// <summary>
		/// A public field, which XmlSerializer writes alongside the DynamicList property; the
		/// DynamicList setter never touches it.
		/// </summary>
		[XmlArray("DiskList")]
		[XmlArrayItem("DiskInfo", typeof(DiskInfo))]
		public DiskInfo[] disklist;
		[XmlIgnore]
		public string memusefrequency
		{
			get;
			set;
		}
		[XmlArray("DynamicList")]
		[XmlArrayItem("Info", typeof(Info))]
		public Info[] XmlSettingListDoNotUse
		{
			// Adds an entry only for each non-null property, in the fixed order of the blocks
			// below; an int 0 is still written as "0".
			get
			{
				List<Info> list = new List<Info>();
				if (cpuusefrequency != null)
				{
					list.Add(new Info
					{
						Key = ContractConstants.Get.Keycpuusefrequency,
						Value = cpuusefrequency.ToString()
					});
				}
				if (gpuusefrequency != null)
				{
					list.Add(new Info
					{
						Key = ContractConstants.Get.Keygpuusefrequency,
						Value = gpuusefrequency.ToString()
					});
				}
				if (memoryused != null)
				{
					list.Add(new Info
					{
						Key = ContractConstants.Get.Keymemoryused,
						Value = memoryused.ToString()
					});
				}
				if (this.cpuUsage != null)
				{
					list.Add(new Info
					{
						Key = ContractConstants.Get.KeycpuUsage,
						Value = this.cpuUsage.ToString()
					});
				}
				if (this.gpuUsage != null)
				{
					list.Add(new Info
					{
						Key = ContractConstants.Get.KeygpuUsage,
						Value = this.gpuUsage.ToString()
					});
				}
				if (this.memoryUsage != null)
				{
					list.Add(new Info
					{
						Key = ContractConstants.Get.KeymemoryUsage,
						Value = this.memoryUsage.ToString()
					});
				}
				if (this.memusefrequency != null)
				{
					list.Add(new Info
					{
						Key = ContractConstants.Get.Keymemusefrequency,
                        Value = this.memusefrequency.ToString()
					});
				}
				return list.ToArray();
			}
			// value must not be null. Each property is reset to null first and then set from the
			// first entry with its key, so missing keys leave null.
			set
			{
				cpuusefrequency = null;
				Info info = value.FirstOrDefault((Info setting) => setting.Key == ContractConstants.Get.Keycpuusefrequency);
				if (info != null)
				{
					cpuusefrequency = info.Value;
				}
				gpuusefrequency = null;
				Info info2 = value.FirstOrDefault((Info setting) => setting.Key == ContractConstants.Get.Keygpuusefrequency);
				if (info2 != null)
				{
					gpuusefrequency = info2.Value;
				}
				memoryused = null;
				Info info3 = value.FirstOrDefault((Info setting) => setting.Key == ContractConstants.Get.Keymemoryused);
				if (info3 != null)
				{
					memoryused = info3.Value;
				}
				cpuUsage = null;
				Info info4 = value.FirstOrDefault((Info setting) => setting.Key == ContractConstants.Get.KeycpuUsage);
				int cpu;
				// Non-integer text such as "12%" fails TryParse and leaves cpuUsage null instead
				// of throwing.
				if (info4 != null && int.TryParse(info4.Value, out cpu))
				{
					cpuUsage = cpu;
				}
				gpuUsage = null;
				Info info5 = value.FirstOrDefault((Info setting) => setting.Key == ContractConstants.Get.KeygpuUsage);
				int gpu;
				if (info5 != null && int.TryParse(info5.Value, out gpu))
				{
					gpuUsage = gpu;
				}
				memoryUsage = null;
				Info info6 = value.FirstOrDefault((Info setting) => setting.Key == ContractConstants.Get.KeymemoryUsage);
				int memory;
				if (info6 != null && int.TryParse(info6.Value, out memory))
				{
					memoryUsage = memory;
				}
				memusefrequency = null;
				// Looked up under "memfrequence", the same key the getter writes.
				Info info7 = value.FirstOrDefault((Info setting) => setting.Key == ContractConstants.Get.Keymemusefrequency);
				if (info7 != null)
				{
					memusefrequency = info7.Value;
				}
			}
		}
	}
}
