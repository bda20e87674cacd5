using System.Linq;
using System.Xml.Serialization;
using System.Collections.Generic;
using Evritra.Modern.Contracts.GameCommon;

namespace Evritra.Modern.Contracts.GameDetect
{
    #region GameDetect.GetRunningGamelist
    /// <summary>
    /// Get RunningGamelist Data Type Definition in XML Format.
    /// Attribute Description:
    /// processid:Game process id
    /// gameSize:Game Size
    /// memoryused:Game memory consumption
    ///	cpuload:Game cpu reatio
    /// </summary>  
    [XmlRoot(ElementName = "GameInfo")]
    public sealed class RunGameInformation
    {
        /// <summary>
        /// This constructor creates the object.
        /// </summary>
        public RunGameInformation()
        {
            this.AppName = string.Empty;
            this.AppPath = string.Empty;
            this.processid = 0;
            this.gpuload = 0;
            this.gpumemoryused = 0;
            this.cpuload = 0;
            this.gamesize = 0;
            this.memoryused = 0;
            this.listType = 0;
            this.InstallPath = string.Empty;
            this.isGameProcess = 0;
        }

        /// <summary>
        /// Game name
        /// </summary>
        [XmlAttribute] public string AppName { get; set; }

        /// <summary>
        /// Game path
        /// </summary>
        [XmlAttribute]
        public string AppPath
        {
            get;
            set;
        }

        /// <summary>
        /// Game process ID
        /// </summary>
        [XmlAttribute]
        public int processid { get; set; }

        /// <summary>
        /// Game Installation path
        /// </summary>
        [XmlAttribute]
        public string InstallPath { get; set; }

        /// <summary>
        /// Game size
        /// </summary>
        [XmlAttribute]
        public int gamesize { get; set; }

        /// <summary>
        /// Game memory
        /// </summary>
        [XmlAttribute]
        public int memoryused { get; set; }

        /// <summary>
        /// CPU Load
        /// </summary>
        [XmlAttribute]
        public int cpuload { get; set; }

        /// <summary>
        /// GPU Load
        /// </summary>
        [XmlAttribute]
        public int gpuload { get; set; }

        /// <summary>
        /// GPU memory
        /// </summary>
        [XmlAttribute]
        public int gpumemoryused { get; set; }
     
        /// <summary>
        /// List type
        /// </summary>
        [XmlAttribute]
        public int listType { get; set; }

        /// <summary>
        /// Game process flag
        /// </summary>
        [XmlAttribute]
        public int isGameProcess { get; set; }
    }

    /// <summary>
    /// Get Running Game list response Data Type Definition in XML Format.
    /// </summary>
    [XmlRoot("RunningGamelistResponse")]
    public sealed class GetRunningGamelistResponse
    {
        /// <summary>
        /// Array.
        /// </summary>
        [XmlArray("GameListList"), XmlArrayItem("GameInfo", typeof(RunGameInformation))]
        public RunGameInformation[] gameitem { get; set; }
    }
    #endregion

    #region GameDetect.SetGameDetectState

    /// <summary>
    /// SetGameDetectState request Data Type Definition in XML Format.
    /// </summary>
    [XmlRoot("SetGameDetectStateRequest")]
    public sealed class SetGameDetectStateRequest
    {

        /// <summary>
        /// Enable monitor
        /// </summary>
        [XmlIgnore]
        public bool? benablemonitor { get; set; }

        /// <summary>
        /// set monitor flag
        /// </summary>
        [XmlIgnore]
        public int? monitorflag { get; set; }

        /// <summary>
        /// Defines the array of setting items.
        /// </summary>
        [XmlArray("SettingList")]
        [XmlArrayItem("Setting", typeof(GameCommon.Setting))]
        public GameCommon.Setting[] XmlSettingListDoNotUse
        {
            get
            {
                List<GameCommon.Setting> settingList = new List<GameCommon.Setting>();

                if (benablemonitor != null)
                {
                    settingList.Add(new GameCommon.Setting()
                    {
                        Key = ContractConstants.Get.KeyEnableMonitor,
                        Value = benablemonitor.ToString()
                    });
                }

                if (monitorflag != null)
                {
                    settingList.Add(new GameCommon.Setting()
                    {
                        Key = ContractConstants.Get.KeyMonitorFlag,
                        Value = monitorflag.ToString()
                    });
                }

                return settingList.ToArray();
            }
            set
            {
                benablemonitor = null;
                GameCommon.Setting EnableMonitorInstance = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyEnableMonitor);
                bool btmp;
                if (EnableMonitorInstance != null)
                {
                    if (bool.TryParse(EnableMonitorInstance.Value, out btmp))
                    {
                        benablemonitor = btmp;
                    }
                }

                monitorflag = null;
                GameCommon.Setting NotificationEnableInstance = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyMonitorFlag);
                int ntmp;
                if (NotificationEnableInstance != null)
                {
                    if (int.TryParse(NotificationEnableInstance.Value, out ntmp))
                    {
                        monitorflag = ntmp;
                    }
                }

            }
        }
    }
    #endregion
}
