/*
 * Carries one status string, Didsuccess, as a SettingList holding a single Setting keyed
 * Didsuccess.
 */
#pragma warning disable 1591

namespace Evritra.Modern.Contracts.GameCommon
{
using System.Xml.Serialization;
using Evritra.Modern.Contracts.GameUserCommon;
using System.Collections.Generic;
using System.Linq;

[System.Xml.Serialization.XmlRootAttribute("GamingZoneCommonResponse", Namespace = null)]
public sealed class GamingZoneCommonResponse
{
        [XmlIgnore]
		public string Didsuccess { get; set; }
  
        [XmlArray("SettingList")]
        [XmlArrayItem("Setting", typeof(Setting))]
        public Setting[] XmlSettingListDoNotUse 
        { 
            get
            {
                List<Setting> settingList = new List<Setting>()
				{              
					 
				};

                // A null Didsuccess is written as "0", so null does not survive a round trip: it
                // comes back as the string "0".
                if (this.Didsuccess != null) { settingList.Add(new Setting() { Key = "Didsuccess", Value = this.Didsuccess.ToString() }); }
				else { settingList.Add(new Setting() { Key = "Didsuccess", Value = "0"}); }
                return settingList.ToArray();
            }  
            set
            {
                // Resets to null first and takes only the first Didsuccess entry. A missing key
                // leaves null, and a null array makes FirstOrDefault throw ArgumentNullException.
                this.Didsuccess = null;
                Setting tempDidsuccess = value.FirstOrDefault(setting => setting.Key == "Didsuccess");
                if (tempDidsuccess != null) { this.Didsuccess = tempDidsuccess.Value; }

            }   
        }
}
}
#pragma warning restore 1591
