namespace Evritra.Modern.Contracts.OverClock
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;
    using Evritra.Modern.Contracts.GameCommon;

    /// <summary>
    /// This class defines the contact message response for memory info 
    /// the command <see cref="OverClock.ContractConstants.CommandNameGetMemInfo"/>.
    /// </summary>
    [XmlRoot(ElementName = "OverClockMemoryInfoResponse", Namespace = null)]
    public sealed class OverClockMemoryInfoResponse
    {
        #region XmlSerialization for XmlSingleElementAttribute is not supported

        /// <summary>
        /// Gets or sets max memory speed
        /// </summary>
        [XmlIgnore]
        public string MaxNormalFrequency { get; set; }

        /// <summary>
        /// Gets or sets max memory OC speed
        /// </summary>
        [XmlIgnore]
        public string MaxOCFrequency { get; set; }

        /// <summary>
        /// Gets or sets cur memory OC speed
        /// </summary>
        [XmlIgnore]
        public string CurrentFrequency { get; set; }

        /// <summary>
        /// Gets or sets Reserve information
        /// </summary>
        [XmlIgnore]
        [XmlElement("ReserveInformation")]
        public ReservedInformation reservedInformation { get; set; }

        /// <summary>
        /// Gets or sets setting list.
        /// </summary>
        [XmlArray("SettingList")]
        [XmlArrayItem("Setting", typeof(Setting))]
        public Setting[] XmlSettingListDoNotUse
        {
            get
            {
                var settingList = new List<Setting>();
                if (this.MaxNormalFrequency != null)
                {
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyMemoryMaxFreq,
                        Value = this.MaxNormalFrequency.ToString()
                    });
                }
                else 
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyMemoryMaxFreq,
                        Value = "0"
                    });

                if (this.MaxOCFrequency != null)
                {
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyMemoryOCMaxFreq,
                        Value = this.MaxOCFrequency.ToString()
                    });
                }
                else 
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyMemoryOCMaxFreq,
                        Value = "0"
                    });

                if (this.CurrentFrequency != null)
                {
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyMemoryCurrentFreq,
                        Value = this.CurrentFrequency.ToString()
                    });
                }
                else 
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyMemoryCurrentFreq,
                        Value = "0"
                    });

                return settingList.ToArray();
            }
            set
            {
                // MaxFreq
                this.MaxNormalFrequency = null;
                Setting setting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyMemoryMaxFreq);
                                        
                if (setting != null)
                {
                    this.MaxNormalFrequency = setting.Value;
                }

                this.MaxOCFrequency = null;
                Setting setting1 = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyMemoryOCMaxFreq);

                if (setting1 != null)
                {
                    this.MaxOCFrequency = setting1.Value;
                }

                this.CurrentFrequency = null;
                Setting setting2 = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyMemoryCurrentFreq);

                if (setting2 != null)
                {
                    this.CurrentFrequency = setting2.Value;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// This class defines the contact message response for memory OC status
    /// the command <see cref="OverClock.ContractConstants.CommandNameSetMemOCStatus"/>
    /// and sent for command
    /// <see cref="OverClock.ContractConstants.CommandNameGetMemOCStatus"/>.
    /// </summary>
    [XmlRoot(ElementName = "OverClockMemoryOCStatus", Namespace = null)]
    public sealed class OverClockMemoryOCStatus
    {
        #region XmlSerialization for XmlSingleElementAttribute is not supported

        /// <summary>
        /// Gets or sets OC mode
        /// </summary>
        [XmlIgnore]
        public bool? OCMode { get; set; }

        /// <summary>
        /// Gets or sets setting list.
        /// </summary>
        [XmlArray("SettingList")]
        [XmlArrayItem("Setting", typeof(Setting))]
        public Setting[] XmlSettingListDoNotUse
        {
            get
            {
                var settingList = new List<Setting>();

                if (this.OCMode.HasValue)
                {
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyOCMode,
                        Value = this.OCMode.ToString()
                    });
                }
                else 
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyOCMode,
                        Value = "false"
                    });

                return settingList.ToArray();
            }
            set
            {
                // OC mode
                this.OCMode = null;
                Setting setting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyOCMode);
                bool didsuccess;

                if (setting != null && bool.TryParse(setting.Value, out didsuccess))
                {
                    this.OCMode = didsuccess;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// This class defines the contact message for get overclock parameter item
    /// of the command <see cref="OverClock.ContractConstants.CommandNameGetOverClockParameters"/>.
    /// </summary>
    [XmlRoot(ElementName = "OverClockParameterItem", Namespace = null)]
    public sealed class OverClockParameterItem
    {
        /// <summary>
        /// Gets or sets tune id
        /// </summary>
        [XmlAttribute("tuneId")]
        public int tuneId { get; set; }

        /// <summary>
        /// Gets or sets defaultvalue
        /// </summary>
        [XmlAttribute("defaultValue")]
        public string defaultValue { get; set; }

        /// <summary>
        /// Gets or sets OC value
        /// </summary>
        [XmlAttribute("OCValue")]
        public string OCValue { get; set; }

        /// <summary>
        /// Gets or sets min value
        /// </summary>
        [XmlAttribute("minValue")]
        public string minValue { get; set; }

        /// <summary>
        /// Gets or sets max value
        /// </summary>
        [XmlAttribute("maxValue")]
        public string maxValue { get; set; }

        /// <summary>
        /// Gets or sets step value
        /// </summary>
        [XmlAttribute("stepValue")]
        public string stepValue { get; set; }
    }

    /// <summary>
    /// This class defines the contact message for get overclock parameter list
    /// of the command <see cref="OverClock.ContractConstants.CommandNameGetOverClockParameters"/>.
    /// </summary>
    [XmlRoot(ElementName = "OverClockParameterList", Namespace = null)]
    public sealed class OverClockParameterList
    {
		/// <summary>
        /// Gets or sets overclock item list of cpu
        /// </summary>
		[XmlArray("cpuParameterList")]
        [XmlArrayItem("parameterItem", typeof(OverClockParameterItem))]
        public List<OverClockParameterItem> cpuParameterList;

		/// <summary>
        /// Gets or sets overclock item list of gpu
        /// </summary>
		[XmlArray("gpuParameterList")]
        [XmlArrayItem("parameterItem", typeof(OverClockParameterItem))]
        public List<OverClockParameterItem> gpuParameterList;
    }

    /// <summary>
    /// This class defines the contact message for OC status sending to driver 
    /// the command <see cref="OverClock.ContractConstants.CommandNameSetOCStatus"/>
    /// and sent for command
    /// <see cref="OverClock.ContractConstants.CommandNameSetMemOCStatus"/>.
    /// </summary>
    [XmlRoot(ElementName = "OverClockSetStatus", Namespace = null)]
    public sealed class OverClockSetRequest
    {
        #region XmlSerialization for XmlSingleElementAttribute is not supported

        /// <summary>
        /// Gets or sets OC mode
        /// </summary>
        [XmlIgnore]
        public bool? OCMode { get; set; }

        /// <summary>
        /// Gets or sets Reason
        /// </summary>
        [XmlIgnore]
        public string Reason { get; set; }

        /// <summary>
        /// Gets or sets setting list.
        /// </summary>
        [XmlArray("SettingList")]
        [XmlArrayItem("Setting", typeof(Setting))]
        public Setting[] XmlSettingListDoNotUse
        {
            get
            {
                var settingList = new List<Setting>();

                if (this.OCMode.HasValue)
                {
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyOCMode,
                        Value = this.OCMode.ToString()
                    });
                }
                else
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyOCMode,
                        Value = "false"
                    });

                if (this.Reason != null)
                {
                    settingList.Add(new Setting
                    {
                        Key = ContractConstants.Get.KeyReason,
                        Value = this.Reason.ToString()
                    });
                }

                return settingList.ToArray();
            }
            set
            {
                // OC mode
                this.OCMode = null;
                Setting setting = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyOCMode);
                bool didsuccess;

                if (setting != null && bool.TryParse(setting.Value, out didsuccess))
                {
                    this.OCMode = didsuccess;
                }

                // Reason
                this.Reason = null;
                Setting setting2 = value.FirstOrDefault(s => s.Key == ContractConstants.Get.KeyReason);

                if (setting2 != null)
                {
                    this.Reason = setting2.Value;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// This class defines the response message for Driver
    /// and sent for commands.
    /// </summary>
    [XmlRoot(ElementName = "DriverStatus", Namespace = null)]
    public sealed class DriverStatus
    {
        /// <summary>
        /// Gets or sets the common list items.
        /// </summary>
        [XmlArray("GamingCommonList")]
        [XmlArrayItem("GamingCommonListItem", typeof(GamingCommonListItem))]
        public GamingCommonListItem[] GamingCommonListItem;
    }
}
