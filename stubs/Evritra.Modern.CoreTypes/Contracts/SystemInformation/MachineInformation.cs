// Stand-in for the maker's core types: the machine description the host shares (MachineInformation.xml).
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Evritra.Modern.CoreTypes.Contracts.SystemInformation
{
    public enum BrandType
    {
        Unknown,
        Consumer,
        Commercial,
        Gaming
    }

    public enum EnclosureType
    {
        Unknown,
        Desktop,
        Notebook,
        Tablet
    }

    [XmlRoot("MachineInformation")]
    public class MachineInformation
    {
        public string Manufacturer { get; set; }
        public BrandType Brand { get; set; }
        public string SubBrand { get; set; }
        public string Family { get; set; }
        public string MTM { get; set; }
        public string SerialNumber { get; set; }
        public string CountryCode { get; set; }
        public string Locale { get; set; }
        public EnclosureType Enclosure { get; set; }

        [XmlIgnore]
        public DateTimeOffset FirstRunDate { get; set; }

        [XmlElement("FirstRunDate")]
        public string FirstRunDateText
        {
            get => FirstRunDate.ToString("o", CultureInfo.InvariantCulture);
            set => FirstRunDate = DateTimeOffset.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
