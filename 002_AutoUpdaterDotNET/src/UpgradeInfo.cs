/*
 * Maps an <item> root with <url> and <version> children. The Uri and Version are parsed on each
 * read and throw on malformed text.
 */
using System;
using System.Xml.Serialization;

namespace AutoUpdaterDotNET
{
    [XmlRoot("item")]
    public class UpgradeInfo
    {
        [XmlElement("url")]
        public string Url { get; set; }

        [XmlElement("version")]
        public string Version { get; set; }

        public Uri DownloadUri
        {
            get { return new Uri(this.Url); }
        }

        public Version LastVersion
        {
            get { return new Version(Version); }
        }
    }
}
