/*
 * Holds one shared set of strings that name the hardware-info contract, its version, its command
 * and data-type names, and the keys used in the Info key/value lists of the response classes. The
 * instance is built lazily on the first read of Get, filled by an object initializer, and every
 * setter is private, so code outside the class can only read the values. The response classes read
 * keys through ContractConstants.Get both when they pack their lists and when they unpack them, so
 * changing a key string here changes both directions at once.
 */
namespace Evritra.Modern.Contracts.Hardwareinfo
{
	public sealed class ContractConstants
	{
		/// <summary>
		/// Backing field for Get; it stays null until the first read of Get, and every read after
		/// that returns this same object.
		/// </summary>
		private static ContractConstants _contractConstants;

		public static ContractConstants Get
		{
			get
			{
				// The first call finds null and builds the instance; later calls skip the
				// initializer and return the object that was already built.
				if (ContractConstants._contractConstants == null)
				{
					// The object initializer can reach the private setters because it runs inside
					// the class, and it is the only place in this class that assigns the
					// properties.
					ContractConstants._contractConstants = new ContractConstants
					{
						ContractName = "Gaming.Hardwareinfo",
						ContractVersion = "1.0.0.0",
						CommandNameGetCapability = "Get-Capability",
						CommandNameGetMachineInfomation = "Get-MachineInfomation",
						CommandNameGetDynamicInfo = "Get-DynamicInfo",
						CommandNameGetDynamicInfo2 = "Get-DynamicInfo2",
						CommandNameGetHardwareInformation = "Get-HardwareInformation",
						CommandNameGetDynamicHardwareUsage = "Get-DynamicHardwareUsage",
						DataTypeHardWareMachineInformation = "HardWareMachineInformation",
						DataTypeHardWareMachineInfoResponse = "HardWareMachineInfoResponse",
						DataTypeHardwareInformationResponse = "HardwareInformationResponse",
						DataTypeDynamicHardwareUsage = "DynamicHardwareUsage",
						DataTypeGetDynamicInfo = "GetDynamicInfo",
						DataTypeGetDynamicInfo2 = "GetDynamicInfo2",
						KeyCpuInfoFeature = "CpuInfoFeature",
						KeyGpuInfoFeature = "PanelLedfeature",
						KeyUsePercentageInfoFeature = "UsePercentageInfoFeature",
						KeyMemoryInfoFeature = "MemoryInfoFeature",
						KeyHDDInfoFeature = "HDDInfoFeature",
						Keycpumanufacture = "cpumanufacture",
						Keycpuname = "cpuname",
						Keycpufrequence = "cpufrequence",
						Keygpuname = "gpuname",
						Keygpumanufacture = "gpumanufacture",
						Keygpufrequence = "gpufrequence",
						Keygpumaxfrequence = "gpumaxfrequence",
						Keygpumemory = "gpumemory",
						Keygpumemorytype = "gpumemorytype",
						Keymemorysize = "memorysize",
						Keymemorymanufacture = "memorymanufacture",
						Keymemorymaxfrequence = "memorymaxfrequence",
						Keyhddnub = "hddnub",
						Keyhddname = "hddname",
						Keyhddvolume = "hddvolume",
						Keyhddtype = "hddtype",
						Keycpuusefrequency = "cpuusefrequency",
						Keygpuusefrequency = "gpuusefrequency",
						Keymemoryused = "memoryused",
						KeyDidsuccess = "Didsuccess",
						Keyuseddisk = "useddisk",
                        KeycpuUsage = "cpuUsage",
                        KeygpuUsage = "gpuUsage",
                        KeymemoryUsage = "memoryUsage",
                        KeydiskUsage = "diskUsage",
                        Keymemusefrequency = "memfrequence",
                        KeyisSystemDisk = "isSystemDisk",
                        Keycapacity = "capacity",
                        Keytype = "type",
                    };
				}
				return ContractConstants._contractConstants;
			}
		}
		public string ContractName { get; private set; }

		public string ContractVersion { get; private set; }

		public string CommandNameGetCapability { get; private set; }

		public string CommandNameGetMachineInfomation { get; private set; }

		public string CommandNameGetDynamicInfo { get; private set; }

		public string CommandNameGetDynamicInfo2 { get; private set; }

		public string DataTypeHardWareMachineInformation { get; private set; }

		public string DataTypeHardWareMachineInfoResponse { get; private set; }

		public string DataTypeGetDynamicInfo { get; private set; }

		public string DataTypeGetDynamicInfo2 { get; private set; }

		public string KeyCpuInfoFeature { get; private set; }

		/// <summary>
		/// Its value is "PanelLedfeature", not a string derived from the property name, so anything
		/// that matches on this key must use "PanelLedfeature".
		/// </summary>
		public string KeyGpuInfoFeature { get; private set; }

		public string KeyUsePercentageInfoFeature { get; private set; }

		public string KeyMemoryInfoFeature { get; private set; }

		public string KeyHDDInfoFeature { get; private set; }

		public string Keycpumanufacture { get; private set; }

		public string Keycpuname { get; private set; }

		public string Keycpufrequence { get; private set; }

		public string Keygpuname { get; private set; }

		public string Keygpumanufacture { get; private set; }

		public string Keygpufrequence { get; private set; }

		public string Keygpumaxfrequence { get; private set; }

		public string Keygpumemory { get; private set; }

		public string Keygpumemorytype { get; private set; }

		public string Keymemorysize { get; private set; }

		public string Keymemorymanufacture { get; private set; }

		public string Keymemorymaxfrequence { get; private set; }

		public string Keyhddnub { get; private set; }

		public string Keyhddname { get; private set; }

		public string Keyhddvolume { get; private set; }

		public string Keyhddtype { get; private set; }

		/// <summary>
		/// Key under which GetDynamicInfoResponseCS and GetDynamicInfoResponseCS2 pack and unpack
		/// their cpuusefrequency value.
		/// </summary>
		public string Keycpuusefrequency { get; private set; }

		public string Keygpuusefrequency { get; private set; }

		public string Keymemoryused { get; private set; }

		/// <summary>
		/// Key of the single ResponseStatus entry that HardWareMachineInfoResponseCS writes and
		/// reads for Didsuccess.
		/// </summary>
		public string KeyDidsuccess { get; private set; }

		/// <summary>
		/// Key for the useddisk entry; of the response classes, only GetDynamicInfoResponseCS packs
		/// and unpacks it.
		/// </summary>
		public string Keyuseddisk { get; private set; }
        /// <summary>
        /// Key for the integer CPU usage value; the response classes write the number as text under
        /// "cpuUsage" and parse it back with int.TryParse.
        /// </summary>
        public string KeycpuUsage
        {
            get;
            private set;
        }
        public string KeygpuUsage
        {
            get;
            private set;
        }
        public string KeymemoryUsage
        {
            get;
            private set;
        }
        /// <summary>
        /// Key "diskUsage", which GetDynamicInfoResponseCS uses for its diksUsage property, so the
        /// property name and the key string differ.
        /// </summary>
        public string KeydiskUsage
        {
            get;
            private set;
        }
        /// <summary>
        /// Its value is "memfrequence", so the memusefrequency properties travel under that key and
        /// not under their own name.
        /// </summary>
        public string Keymemusefrequency
        {
            get;
            private set;
        }
        /// <summary>
        /// "isSystemDisk", "capacity" and "type" are the same strings that DiskInfo uses as its XML
        /// attribute names.
        /// </summary>
        public string KeyisSystemDisk
        {
            get;
            private set;
        }
        public string Keycapacity
        {
            get;
            private set;
        }
        public string Keytype
        {
            get;
            private set;
        }

        /// <summary>
        /// Command name strings that are set in the initializer next to the other command names.
        /// </summary>
        public string CommandNameGetHardwareInformation { get; private set; }

		public string CommandNameGetDynamicHardwareUsage { get; private set; }

		public string DataTypeHardwareInformationResponse { get; private set; }

		public string DataTypeDynamicHardwareUsage { get; private set; }
	}
}
