using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Evritra.Modern.Contracts.GameCommon;

namespace Evritra.Modern.Contracts.DolbySet
{
    #region DolbyStatus

    /// <summary>
    /// DolbyStatus Data Type Definition in XML Format.
    /// </summary>
    [XmlRoot("DolbyStatusInformation")]
    public sealed class DolbyStatusInformation
    {
        /// <summary>
        /// mode
        /// </summary>
        [XmlIgnore]
        public string Gamemode { get; set; } 

        /// <summary>
        /// Defines the array of setting items.
        /// </summary>
        [XmlArray("SettingList")]
        [XmlArrayItem("Setting", typeof(GameCommon.Setting))]
        public GameCommon.Setting[] XmlSettingListDoNotUse
        {
            get
            {
                return new List<Setting>() {
                    new Setting() {Key="Gamemode",Value=Gamemode} 
                }.ToArray();
            }
            set
            {
                if( value == null)
                    throw new ArgumentException("XmlSettingListDoNotUse");
                foreach(var setting in value){
                    if( setting.Key == "Gamemode")
                        Gamemode = setting.Value;
                }
            }
        }
    }
    #endregion

    #region DolbyAppLocation

    /// <summary>
    /// DolbyAppLocation response Data Type Definition in XML Format.
    /// </summary>
    [XmlRoot("GeDolbyAppLocationResponse")]
    public sealed class GeDolbyAppLocationResponse
    { 
        /// <summary>
        /// Array.
        /// </summary>
        [XmlArray("SettingList"), XmlArrayItem("Setting", typeof(GameCommon.Setting))]
        public GameCommon.Setting[] dolbylocationlist { get; set; }
    }
    #endregion
}
