/*
 * Carries one string, IsStart, as a SettingList of Setting elements. The getter always emits
 * exactly one entry keyed IsStart, even when IsStart is null.
 */
#pragma warning disable 1591

namespace Evritra.Modern.Contracts.GameCommon
{
using System;
using System.Xml.Serialization;
using Evritra.Modern.Contracts.GameUserCommon;
using System.Collections.Generic;
using System.Linq;

[System.Xml.Serialization.XmlRootAttribute("CommonAutoStatusInformation", Namespace = null)]
public sealed class CommonAutoStatusInformation
{
         
 [XmlIgnore]
        public string IsStart { get; set; }
   

        [XmlArray("SettingList")]
        [XmlArrayItem("Setting", typeof(Setting))]
        public Setting[] XmlSettingListDoNotUse 
        { 
            get
            {
                List<Setting> settingList = new List<Setting>()
				{              
					new Setting() { Key = "IsStart", Value = this.IsStart },  
				};

                return settingList.ToArray();
            }  
            set
            {
               
				// A null array throws. An empty array, or one without IsStart, leaves the current
				// value untouched, and other keys are ignored. If several IsStart entries arrive,
				// the last one wins.
				if(value == null)
				{
					throw new System.ArgumentException("XmlSettingListDoNotUse");
				}
				
                foreach(Setting setting in value)
				{
                   if(setting.Key ==  "IsStart")
				   {
        			 this.IsStart = setting.Value;
				   }
			    }
            }   
        }
}
}
#pragma warning restore 1591
