/*
 * Defines the XML payloads of the FanCooling contract. PerformanceOCSwitch and
 * ThermalModeAutoSwitch each wrap a single SwitchSetting, and SmartFanMode carries a
 * GamingCommonListItem array. FanOperationInfo and FanspeedResponse keep their values in XmlIgnore
 * properties and expose them to XmlSerializer only through XmlSettingListDoNotUse. When
 * serializing, the getter flattens those properties into Setting key/value pairs; when
 * deserializing, the setter parses an incoming array back into them. FanspeedResponse takes its
 * keys from ContractConstants.Get, so renaming a key there changes the XML on both the writing and
 * the reading side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Evritra.Modern.Contracts.GameCommon;

namespace Evritra.Modern.Contracts.FanCooling
{
    #region PerformanceOCSwitch
    /// <summary>
    /// The root name is the same string as DataTypePerformanceOCSwitch in ContractConstants.
    /// </summary>
    [XmlRoot(ElementName = "PerformanceOCSwitch")]
    public sealed class PerformanceOCSwitch
    {
        /// <summary>
        /// This is serialized as a child element rather than as a Setting list, so a null
        /// SwitchSetting is simply left out of the XML.
        /// </summary>
        [XmlElement("SwitchSetting", typeof(GameCommon.SwitchSetting))]
        public SwitchSetting SwitchSetting { get; set; }
    }
    #endregion

    #region ThermalModeAutoSwitch
    /// <summary>
    /// Same shape as PerformanceOCSwitch; the root name matches DataTypeThermalModeAutoSwitch.
    /// </summary>
    [XmlRoot(ElementName = "ThermalModeAutoSwitch")]
    public sealed class ThermalModeAutoSwitch
    {
        [XmlElement("SwitchSetting", typeof(GameCommon.SwitchSetting))]
        public SwitchSetting SwitchSetting { get; set; }
    }
    #endregion

    #region SmartMode

    /// <summary>
    /// SmertFanMode request Data Type Definition in XML Format.
    /// </summary>
    [XmlRoot("SmartMode")]
    public sealed class SmartFanMode
    { 
        /// <summary>
        /// Array.
        /// </summary>
        [XmlArray("GamingCommonList"), XmlArrayItem("GamingCommonListItem", typeof(GamingCommonListItem))]
        public GamingCommonListItem[] GamingCommonListItem;
    }
    #endregion

    #region FanOperationInfo
    /// <summary>
    /// FanOperationInfo request Data Type Definition in XML Format.
    /// </summary>
    [XmlRoot("FanOperationInfo")]
    public sealed class FanOperationInfo
    {
        /// <summary>
        /// IsStart
        /// </summary>
        [XmlIgnore]
        public string IsStart { get; set; }

        /// <summary>
        /// Reason.
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// Defines the array of setting items.
        /// </summary>
        [XmlArray("SettingList")]
        [XmlArrayItem("Setting", typeof(GameCommon.Setting))]
        public GameCommon.Setting[] XmlSettingListDoNotUse
        {
            // Always emits two entries, IsStart then Reason, even when their values are null.
            // Reason has no XmlIgnore, so XmlSerializer also writes it as its own element beside
            // this list.
            get
            {
                return new List<Setting>() {
                    new Setting(){Key="IsStart",Value=IsStart},
                    new Setting() {Key="Reason",Value=Reason} 
                }.ToArray();
            }
            set
            {
                // A null array throws, while an empty array passes and leaves both properties
                // untouched.
                if( value == null)
                    throw new ArgumentException("XmlSettingListDoNotUse");
                // Keys are compared exactly and case-sensitively, and unknown keys are skipped. If
                // a key repeats, the last occurrence wins.
                foreach(var setting in value){
                    if( setting.Key == "IsStart")
                        IsStart = setting.Value;
                    if( setting.Key == "Reason")
                        Reason = setting.Value;
                }
            }
        }
    }

    #endregion

    #region GetFanSpeed

    /// <summary>
    /// FanspeedResponse response Data Type Definition in XML Format.
    /// </summary>
    [XmlRoot("FanspeedResponse")]
    public sealed class FanspeedResponse
    {
        /// <summary>
        /// count
        /// </summary>
        [XmlIgnore]
        public int? count { get; set; }

        /// <summary>
        /// fan1 speed value
        /// </summary>
        [XmlIgnore]
        public int? fan1speedvalue { get; set; }  

        /// <summary>
        /// fan2 speed value
        /// </summary>
        [XmlIgnore]
        public int? fan2speedvalue { get; set; }  
    
        /// <summary>
        /// fan max speed value
        /// </summary>
        [XmlIgnore]
        public int? fanmaxspeedvalue { get; set; }


        /// <summary>
        /// Defines the array of setting items.
        /// </summary>
        [XmlArray("SettingList")]
        [XmlArrayItem("Setting", typeof(GameCommon.Setting))]
        public GameCommon.Setting[] XmlSettingListDoNotUse
        {
            // Always returns four entries in a fixed order and substitutes "0" for any null
            // property, so a reader cannot tell an unset value from zero. Example: count = 2,
            // fan1speedvalue = 3200 and the others null gives count=2, fan1speedvalue=3200,
            // fan2speedvalue=0, fanmaxspeedvalue=0.
            get
            {
                List<GameCommon.Setting> settingList = new List<GameCommon.Setting>();

                if (count != null)
                {
                    settingList.Add(new GameCommon.Setting()
                    {
                        Key = ContractConstants.Get.KeyCount,
                        Value = count.ToString()
                    });
                }
                else
                {
                    settingList.Add(new GameCommon.Setting()
                    {
                        Key = ContractConstants.Get.KeyCount,
                        Value = "0"
                    });
                }

                if (fan1speedvalue != null)
                {
                    settingList.Add(new GameCommon.Setting()
                    {
                        Key = ContractConstants.Get.Keyfan1speedvalue,
                        Value = fan1speedvalue.ToString()
                    });
                }
                else
                {
                    settingList.Add(new GameCommon.Setting()
                    {
                        Key = ContractConstants.Get.Keyfan1speedvalue,
                        Value = "0"
                    });
                }


                if (fan2speedvalue != null)
                {
                    settingList.Add(new GameCommon.Setting()
                    {
                        Key = ContractConstants.Get.Keyfan2speedvalue,
                        Value = fan2speedvalue.ToString()
                    });
                }
                else
                {
                    settingList.Add(new GameCommon.Setting()
                    {
                        Key = ContractConstants.Get.Keyfan2speedvalue,
                        Value = "0"
                    });
                }

                if (fanmaxspeedvalue != null)
                {
                    settingList.Add(new GameCommon.Setting()
                    {
                        Key = ContractConstants.Get.Keyfanmaxspeedvalue,
                        Value = fanmaxspeedvalue.ToString()
                    });
                }
                else
                {
                    settingList.Add(new GameCommon.Setting()
                    {
                        Key = ContractConstants.Get.Keyfanmaxspeedvalue,
                        Value = "0"
                    });
                }

                return settingList.ToArray();
            }
            set
            {
                // Each property is reset to null before lookup, so a missing key or an unparsable
                // value leaves null instead of a value from an earlier assignment. A null array
                // makes FirstOrDefault throw ArgumentNullException.
                count = null;
                // FirstOrDefault takes the first matching key, so with duplicates the earliest
                // wins, unlike FanOperationInfo, where the last one wins.
                GameCommon.Setting countInstance = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyCount);
                int countTemp = 0;
                if (countInstance != null)
                {
                    // Text such as "3200" parses to 3200. Empty text, non-numeric text or a number
                    // outside the int range fails, and count stays null.
                    if (int.TryParse(countInstance.Value, out countTemp))
                    {
                        count = countTemp;
                    }  
                }

                // Follows the same reset-then-parse pattern as count. A null that the getter wrote
                // as "0" reads back as 0, not null, so a round trip does not preserve null.
                fan1speedvalue = null;
                var fan1speedvalueInstance =
                    value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.Keyfan1speedvalue);
                var fan1speedvalueValue = 0;
                if (fan1speedvalueInstance != null)
                {
                    if (int.TryParse(fan1speedvalueInstance.Value, out fan1speedvalueValue))
                    {
                        fan1speedvalue = fan1speedvalueValue;
                    }
                }

                fan2speedvalue = null;
                GameCommon.Setting fan2speedvalueInstance =
                    value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.Keyfan2speedvalue);
                int fan2speedvalueValue = 0;
                if (fan2speedvalueInstance != null)
                {
                    if (int.TryParse(fan2speedvalueInstance.Value, out fan2speedvalueValue))
                    {
                        fan2speedvalue = fan2speedvalueValue;
                    }
                }


                // The maximum speed follows the same rules; nothing here checks that the fan
                // speeds stay within fanmaxspeedvalue.
                fanmaxspeedvalue = null;
                GameCommon.Setting fanmaxspeedvalueInstance =
                    value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.Keyfanmaxspeedvalue);
                int fanmaxspeedvalueValue = 0;
                if (fanmaxspeedvalueInstance != null)
                {
                    if (int.TryParse(fanmaxspeedvalueInstance.Value, out fanmaxspeedvalueValue))
                    {
                        fanmaxspeedvalue = fanmaxspeedvalueValue;
                    }
                }
            }
        }
    }
    #endregion
}
