/*
 * Holds a snapshot of dynamic usage values and writes them to XML as a flat list of Info key/value
 * pairs under DynamicList, not as one element per property. Every value property is marked
 * XmlIgnore, so XmlSettingListDoNotUse is the only member written to XML. Its getter packs each
 * non-null property under its key from ContractConstants.Get. Its setter resets each property to
 * null and refills it from the matching key, so a key that is missing from the list leaves that
 * property null. String values round-trip unchanged, while the int values are restored only if
 * their text parses as an integer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.Hardwareinfo
{
	[XmlRoot(ElementName = "GetDynamicInfoResponseCS", Namespace = null)]
	public sealed class GetDynamicInfoResponseCS
	{
		/// <summary>
		/// Null means the entry is left out of the list; an empty string is still written, because
		/// only null is checked.
		/// </summary>
		[XmlIgnore]
		public string cpuusefrequency { get; set; }

		[XmlIgnore]
		public string gpuusefrequency { get; set; }

		[XmlIgnore]
		public string memoryused { get; set; }

		[XmlIgnore]
		public string useddisk { get; set; }
        /// <summary>
        /// Nullable so that "not reported" (null) stays distinct from 0; a value of 0 is still
        /// written, because the getter checks only for null.
        /// </summary>
        [XmlIgnore]
        public int? cpuUsage { get; set; }
        [XmlIgnore]
        public int? gpuUsage { get; set; }
        [XmlIgnore]
        public int? memoryUsage { get; set; }
        /// <summary>
        /// Written and read under the key "diskUsage" from ContractConstants.KeydiskUsage.
        /// </summary>
        [XmlIgnore]
        public int? diksUsage { get; set; }

        [XmlIgnore]
        public string memusefrequency { get; set; }

        /// <summary>
        /// Each pair becomes an Info element inside a DynamicList element; the property is public
        /// only so that XmlSerializer can reach it.
        /// </summary>
        [XmlArray("DynamicList")]
		[XmlArrayItem("Info", typeof(Info))]
		public Info[] XmlSettingListDoNotUse
		{
			get
			{
				// The list order follows the fixed order of the if-blocks below; the setter finds
				// entries by key, so the order does not affect reading.
				List<Info> list = new List<Info>();
				if (this.cpuusefrequency != null)
				{
					list.Add(new Info
					{
						Key = ContractConstants.Get.Keycpuusefrequency,
						Value = this.cpuusefrequency.ToString()
					});
				}
				if (this.gpuusefrequency != null)
				{
					list.Add(new Info
					{
						Key = ContractConstants.Get.Keygpuusefrequency,
						Value = this.gpuusefrequency.ToString()
					});
				}
				if (this.memoryused != null)
				{
					list.Add(new Info
					{
						Key = ContractConstants.Get.Keymemoryused,
						Value = this.memoryused.ToString()
					});
				}
				if (this.useddisk != null)
				{
					list.Add(new Info
					{
						Key = ContractConstants.Get.Keyuseddisk,
						Value = this.useddisk.ToString()
					});
				}
                // ToString on an int? that holds a value gives its digits, so a cpuUsage of 42 is
                // written as "42".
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
                if (this.diksUsage != null)
                {
                    list.Add(new Info
                    {
                        Key = ContractConstants.Get.KeydiskUsage,
                        Value = this.diksUsage.ToString()
                    });
                }
                // Written under the key "memfrequence", which differs from the property name.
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
			// value must not be null, since FirstOrDefault throws ArgumentNullException on a null
			// source. For each key, the first matching entry wins and any later duplicates are
			// ignored.
			set
			{
				// Reset before the lookup, so values from an earlier state of the object cannot
				// survive when the incoming list lacks this key.
				this.cpuusefrequency = null;
				Info info = value.FirstOrDefault((Info setting) => setting.Key == ContractConstants.Get.Keycpuusefrequency);
				if (info != null)
				{
					this.cpuusefrequency = info.Value;
				}
				this.gpuusefrequency = null;
				Info info2 = value.FirstOrDefault((Info setting) => setting.Key == ContractConstants.Get.Keygpuusefrequency);
				if (info2 != null)
				{
					this.gpuusefrequency = info2.Value;
				}
				this.memoryused = null;
				Info info3 = value.FirstOrDefault((Info setting) => setting.Key == ContractConstants.Get.Keymemoryused);
				if (info3 != null)
				{
					this.memoryused = info3.Value;
				}
				this.useddisk = null;
				Info info4 = value.FirstOrDefault((Info setting) => setting.Key == ContractConstants.Get.Keyuseddisk);
				if (info4 != null)
				{
					this.useddisk = info4.Value;
				}
                this.cpuUsage = null;
                Info info5 = value.FirstOrDefault((Info setting) => setting.Key == ContractConstants.Get.KeycpuUsage);
                int cpu;
                // int.TryParse decides the value: "37" gives 37, while "37.5", "" or null leave
                // cpuUsage null instead of throwing.
                if (info5 != null && int.TryParse(info5.Value,out cpu))
                {
                    this.cpuUsage = cpu;
                }
                this.gpuUsage = null;
                Info info6 = value.FirstOrDefault((Info setting) => setting.Key == ContractConstants.Get.KeygpuUsage);
                int gpu;
                if (info6 != null && int.TryParse(info6.Value, out gpu))
                {
                    this.gpuUsage = gpu;
                }
                this.memoryUsage = null;
                Info info7 = value.FirstOrDefault((Info setting) => setting.Key == ContractConstants.Get.KeymemoryUsage);
                int memory;
                if (info7 != null && int.TryParse(info7.Value, out memory))
                {
                    this.memoryUsage = memory;
                }
                // The reset and lookup use the same key as the getter ("diskUsage"), so a value
                // written by this class is read back into diksUsage.
                this.diksUsage = null;
                Info info8 = value.FirstOrDefault((Info setting) => setting.Key == ContractConstants.Get.KeydiskUsage);
                int diks;
                if (info8 != null && int.TryParse(info8.Value, out diks))
                {
                    this.diksUsage = diks;
                }
                this.memusefrequency = null;
                Info info9 = value.FirstOrDefault((Info setting) => setting.Key == ContractConstants.Get.Keymemusefrequency);
                if (info9 != null)
                {
                    this.memusefrequency = info9.Value;
                }
            }
        }
	}
}
