using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.OverDrive
{
    /// <summary>
	/// A Overdrive object
	/// </summary>
	[XmlRoot("OverDriveStatus")]
    public sealed class OverDriveStatus
    {
        /// <summary>
        /// Gets or sets a value indicating whether status.
        /// </summary>
        [XmlElement("Status")]
        public bool Status { get; set; }
    }
}
