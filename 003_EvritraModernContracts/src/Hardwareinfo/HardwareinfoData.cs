using System;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.Hardwareinfo
{
    #region dynamichardwareusage
    /// <summary>
    /// DynamicHardwareUsage response Data Type Definition in XML Format.
    /// </summary>
    [XmlRoot("DynamicHardwareUsageResponse")]
    public  sealed class DynamicHardwareUsageResponse
    {
        /// <summary>
        /// Gets or sets the value indicating Resultship giving whether success or fail.
        /// </summary>
        [XmlAttribute]
        public string didSuccess { get; set; }
        /// <summary>
        /// Gets or sets the value which represents the version of the command used.
        /// </summary>
        [XmlAttribute]
        public string version { get; set; }
        /// <summary>
        /// Defines the array of details.
        /// </summary>
        [XmlArray("responseList"), XmlArrayItem("info", typeof(Info))]
        public Info[] responseList { get; set; }

        /// <summary>
        /// Gets or Sets the value for disk list
        /// </summary>
        [XmlArray("diskInfoList"), XmlArrayItem("info", typeof(Info[]))]
        public Info[][] diskList { get; set; }   
    }
    #endregion
    #region systeminfogetinfo
    /// <summary>
    /// Hardware Information Response Data Type Definition in XML Format.
    /// </summary>
    [XmlRoot("HardwareInformationResponse")]
    public sealed class HardwareInformationResponse
    {
        /// <summary>
        /// Gets or sets the value for didSuccess
        /// </summary>
        [XmlAttribute]
        public string didSuccess { get; set; }

        /// <summary>
        ///  Gets or sets the value for version
        /// </summary>
        [XmlAttribute]
        public string version { get; set; }

        /// <summary>
        /// Defines the array of details.
        /// </summary>
        [XmlArray("responseList"), XmlArrayItem("info", typeof(Info))]
        public Info[] responseList { get; set; }
    }
    #endregion
}
