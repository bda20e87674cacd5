/*
 * Describes a machine's CPU, GPU, memory and disks for XML transfer. The scalar fields are not
 * serialized directly. XmlSettingListDoNotUse turns each non-null one into an Info entry keyed by
 * a name from ContractConstants.Get, and on read rebuilds every field from such entries. Disk
 * details travel separately in HardDiskList. All scalars are strings except hddnub, a nullable int
 * that must be parsed back from text.
 */
#pragma warning disable 1591

namespace Evritra.Modern.Contracts.Hardwareinfo
{
using System.Xml.Serialization;
using Evritra.Modern.Contracts.GameUserCommon;
using System.Collections.Generic;
using System.Linq;

[System.Xml.Serialization.XmlRootAttribute("HardWareMachineInformationCS", Namespace = null)]
public sealed class HardWareMachineInformationCS
{
        /// <summary>
        /// XmlIgnore keeps these properties out of the XML; they reach it only through the InfoList
        /// property. A new field therefore needs both a getter branch and a setter branch there.
        /// </summary>
        [XmlIgnore]
        public string cpumanufacture { get; set; }
        [XmlIgnore]
        public string cpuname { get; set; }
        [XmlIgnore]
        public string cpufrequence { get; set; }
        [XmlIgnore]
        public string gpuname { get; set; }
        [XmlIgnore]
        public string gpumanufacture { get; set; }
        [XmlIgnore]
        public string gpufrequence { get; set; }
        [XmlIgnore]
        public string gpumaxfrequence { get; set; }
        [XmlIgnore]
        public string gpumemory { get; set; }
        [XmlIgnore]
        public string gpumemorytype { get; set; }
        [XmlIgnore]
        public string memorysize { get; set; }
        [XmlIgnore]
        public string memorymanufacture { get; set; }
        [XmlIgnore]
        public string memorymaxfrequence { get; set; }
        /// <summary>
        /// Nullable, so a missing or unparsable value can be told apart from 0; null means no entry
        /// is written.
        /// </summary>
        [XmlIgnore]
        public int? hddnub { get; set; }

        /// <summary>
        /// Serialized directly as diskinfo items inside a HardDiskList element, independent of the
        /// InfoList entries.
        /// </summary>
        [XmlArray("HardDiskList")]
        [XmlArrayItem("diskinfo", typeof(HardDiskinfoCS))]
        public HardDiskinfoCS[] DiskList { get; set; }

        /// <summary>
        /// The getter builds a fresh array on each call, so changing the returned array does not
        /// change the object.
        /// </summary>
        [XmlArray("InfoList")]
        [XmlArrayItem("Info", typeof(Info))]
        public Info[] XmlSettingListDoNotUse 
        { 
            get
            {
                 List<Info> settingList = new List<Info>();
                // Entries follow this fixed order, and a null field adds no entry. An object with
                // only cpuname and hddnub set yields two Info elements.
                if (cpumanufacture != null) { settingList.Add(new Info() { Key = ContractConstants.Get.Keycpumanufacture, Value = cpumanufacture.ToString() }); }

                if (cpuname != null) { settingList.Add(new Info() { Key = ContractConstants.Get.Keycpuname, Value = cpuname.ToString() }); }

                if (cpufrequence != null) { settingList.Add(new Info() { Key = ContractConstants.Get.Keycpufrequence, Value = cpufrequence.ToString() }); }
                   
                if (gpuname != null) { settingList.Add(new Info() { Key = ContractConstants.Get.Keygpuname, Value = gpuname.ToString() }); }

                if (gpumanufacture != null) { settingList.Add(new Info() { Key = ContractConstants.Get.Keygpumanufacture, Value = gpumanufacture.ToString() }); }

                if (gpufrequence != null) { settingList.Add(new Info() { Key = ContractConstants.Get.Keygpufrequence, Value = gpufrequence.ToString() }); }

                if (gpumaxfrequence != null) { settingList.Add(new Info() { Key = ContractConstants.Get.Keygpumaxfrequence, Value = gpumaxfrequence.ToString() }); }

                if (gpumemory != null) { settingList.Add(new Info() { Key = ContractConstants.Get.Keygpumemory, Value = gpumemory.ToString() }); }

                if (gpumemorytype != null) { settingList.Add(new Info() { Key = ContractConstants.Get.Keygpumemorytype, Value = gpumemorytype.ToString() }); }

                if (memorysize != null) { settingList.Add(new Info() { Key = ContractConstants.Get.Keymemorysize, Value = memorysize.ToString() }); }

                if (memorymanufacture != null) { settingList.Add(new Info() { Key = ContractConstants.Get.Keymemorymanufacture, Value = memorymanufacture.ToString() }); }

                if (memorymaxfrequence != null) { settingList.Add(new Info() { Key = ContractConstants.Get.Keymemorymaxfrequence, Value = memorymaxfrequence.ToString() }); }

                // hddnub.ToString() on a value such as 2 gives the text "2", which the setter
                // parses back.
                if(hddnub != null)
				{
					settingList.Add(new Info() { Key = ContractConstants.Get.Keyhddnub, Value = hddnub.ToString() });
				}

                return settingList.ToArray();
            }  
            set
            {
               // Each field is set to null before its lookup, so a key missing from the incoming
               // list clears any earlier value. A null array makes the first FirstOrDefault throw
               // ArgumentNullException after cpumanufacture has already been cleared.
               this.cpumanufacture = null;
               // Only the first entry with a given key is used; later duplicates are ignored.
               Info temp000 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.Keycpumanufacture);
               if (temp000 != null) { this.cpumanufacture = temp000.Value; }

               this.cpuname = null;
               Info temp001 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.Keycpuname);
               if (temp001 != null) { this.cpuname = temp001.Value;}

               this.cpufrequence = null;
               Info temp002 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.Keycpufrequence);
               if (temp002 != null) { this.cpufrequence = temp002.Value; }

               this.gpuname = null;
               Info temp003 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.Keygpuname);
               if (temp003 != null) { this.gpuname = temp003.Value; }
               
               this.gpumanufacture = null;
               Info temp004 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.Keygpumanufacture);
               if (temp004 != null) { this.gpumanufacture = temp004.Value;}

               this.gpufrequence = null;
               Info temp005 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.Keygpufrequence);
               if (temp005 != null) { this.gpufrequence = temp005.Value;}

               this.gpumaxfrequence = null;
               Info temp006 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.Keygpumaxfrequence);
               if (temp006 != null) { this.gpumaxfrequence = temp006.Value;}

               this.gpumemory = null;
               Info temp007 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.Keygpumemory);
               if (temp007 != null) { this.gpumemory = temp007.Value;}

               this.gpumemorytype = null;
               Info temp008 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.Keygpumemorytype);
               if (temp008 != null) { this.gpumemorytype = temp008.Value;}

               this.memorysize = null;
               Info temp009 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.Keymemorysize);
               if (temp009 != null) { this.memorysize = temp009.Value;}

               this.memorymanufacture = null;
               Info temp010 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.Keymemorymanufacture);
               if (temp010 != null) { this.memorymanufacture = temp010.Value;}

               this.memorymaxfrequence = null;
               Info temp011 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.Keymemorymaxfrequence);
               if (temp011 != null) { this.memorymaxfrequence = temp011.Value;}

               // int.TryParse decides the result. "2" gives 2, while "two" or "3000000000" (beyond
               // int.MaxValue) fails and leaves hddnub null rather than 0.
               this.hddnub = null;
               Info temp012 = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.Keyhddnub);
               int value012 = 0;

               if (temp012 != null && int.TryParse(temp012.Value,out value012))
               {
                   this.hddnub = value012;
               }
            }
        }
}
}
#pragma warning restore 1591
