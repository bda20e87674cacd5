/*
 * Maps an XML protection-status document onto classes that XmlSerializer fills in. The root holds
 * a setup readiness element, a list of installed products with integer status codes, subscription
 * details split into package, registration and expiry parts, and promotion statistics. Each class
 * binds XML attributes or child elements to properties by exact, case-sensitive name, so
 * mixed-case names such as "Localized-product-name" must match the document. Dates and identifiers
 * stay plain strings, and no values are parsed or checked beyond XmlSerializer's own conversion.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ElbeDex.SecurityCenter.Services.SecurityCenterProducts
{
    /// <summary>
    /// A root element with a different name makes XmlSerializer reject the document when
    /// deserializing to this type.
    /// </summary>
    [XmlRoot(ElementName = "mcafeeprotectionstatus")]
    public class McAfeeProtectionStatus
    {
        [XmlElement("OOBE")]
        public Oobe OOBE { get; set; }

        [XmlElement("mcafeeApplicationstatus")]
        public McAfeeApplicationList McAfeeApplicationStatus { get; set; }

        [XmlElement("mcafeeSubscriptionstatus")]
        public MSubscriptionStatus McAfeeSubscriptionStatus { get; set; }

        [XmlElement("promotionstatistics")]
        public PromotionStatistics PromotionStatistics { get; set; }

    }

    public class Oobe
    {
        /// <summary>
        /// An int attribute left out of the XML keeps the default 0, and text that is not an
        /// integer makes deserialization throw.
        /// </summary>
        [XmlAttribute(AttributeName = "ready")]
        public int Ready { get; set; }

        [XmlAttribute(AttributeName = "wait-time")]
        public int WaitTime { get; set; }
    }

    public class McAfeeApplicationList
    {
        /// <summary>
        /// Starting with an empty list means Items is an empty list, not null, when the document
        /// has no productdetails elements.
        /// </summary>
        public McAfeeApplicationList()
        {
            Items=new List<MProductDetails>();
        }

        [XmlElement("productdetails")]
        public List<MProductDetails> Items { get; set; }
    }

    /// <summary>
    /// Both the application list and the promotion statistics use this class, so any one element
    /// usually fills only some attributes. Missing string attributes stay null and missing int
    /// attributes stay 0.
    /// </summary>
    public class MProductDetails
    {
        [XmlAttribute(AttributeName = "product-name")]
        public string ProductName { get; set; }

        [XmlAttribute(AttributeName = "product-status")]
        public int ProductStatus { get; set; }

        [XmlAttribute(AttributeName = "Localized-product-name")]
        public string LocalizedProductName { get; set; }

        [XmlAttribute(AttributeName = "deep-protection-status")]
        public int DeepProtectionStatus { get; set; }

        [XmlAttribute(AttributeName = "product-id")]
        public string ProductId { get; set; }
        [XmlAttribute(AttributeName = "scheduled-scan-status")]
        public int ScheduledScanStatus { get; set; }

        /// <summary>
        /// These three promotion attributes apply to productdetails entries under
        /// promotionstatistics. The same element name under the application list would normally
        /// leave them null.
        /// </summary>
        [XmlAttribute(AttributeName = "promotion-statistic-ID")]
        public string PromotionStatisticId { get; set; }

        [XmlAttribute(AttributeName = "name")]
        public string PromotionStatisticName { get; set; }

        [XmlAttribute(AttributeName = "Value")]
        public string PromotionStatisticValue { get; set; }
    }

    public class PromotionStatistics
    {
        /// <summary>
        /// As in the application list, Items starts empty, so code reading it needs no null check
        /// when no entries are present.
        /// </summary>
        public PromotionStatistics()
        {
            Items=new List<MProductDetails>();
        }

        [XmlElement("productdetails")]
        public List<MProductDetails> Items { get; set; }

        [XmlElement("WSSInstalldetails")]
        public WSSInstallDetails WssInstallDetails { get; set; }
    }

    /// <summary>
    /// All four attributes are kept as raw strings, so dates and flags are never parsed here and
    /// the caller must interpret them.
    /// </summary>
    public class WSSInstallDetails
    {
        [XmlAttribute(AttributeName = "install-date")]
        public string InstallDate { get; set; }

        [XmlAttribute(AttributeName = "Latest-Cached-Date")]
        public string LatestCachedDate { get; set; }

        [XmlAttribute(AttributeName = "LiveData")]
        public string LiveData { get; set; }

        [XmlAttribute(AttributeName = "SVCRunning")]
        public string SVCRunning { get; set; }
    }

    /// <summary>
    /// Any of the three child elements that is missing leaves its property null, so readers must
    /// check before going deeper.
    /// </summary>
    public class MSubscriptionStatus
    {
        [XmlElement(ElementName = "packagedetails")]
        public MPackageDetails PackageDetails { get; set; }

        [XmlElement(ElementName = "registrationdetails")]
        public MRegistrationDetails RegistrationDetails { get; set; }

        [XmlElement(ElementName = "expirydetails")]
        public MExpiryDetails ExpiryDetails { get; set; }

    }

    /// <summary>
    /// Trial and Expired are read as integers, and DaysSinceExpiry and DaysLeft are stored exactly
    /// as given.
    /// </summary>
    public class MExpiryDetails
    {
        [XmlAttribute(AttributeName = "trial")]
        public int Trial { get; set; }

        [XmlAttribute(AttributeName = "expired")]
        public int Expired { get; set; }

        [XmlAttribute(AttributeName = "days-since-expiry")]
        public int DaysSinceExpiry { get; set; }

        [XmlAttribute(AttributeName = "days-left")]
        public int DaysLeft { get; set; }
    }

    public class MRegistrationDetails
    {
        [XmlAttribute(AttributeName = "registration-complete-status")]
        public int RegistrationCompleteStatus { get; set; }
    }

    public class MPackageDetails
    {
        [XmlAttribute(AttributeName = "product-suite-name")]
        public string ProductSuiteName { get; set; }

        [XmlAttribute(AttributeName = "Localized-product-suite-name")]
        public string LocalizedProductSuiteName { get; set; }

        [XmlAttribute(AttributeName = "package-Id")]
        public string PackageId { get; set; }

        [XmlAttribute(AttributeName = "Release-Version")]
        public string ReleaseVersion { get; set; }

        [XmlAttribute(AttributeName = "rcode")]
        public string ReleaseCode { get; set; }

        [XmlAttribute(AttributeName = "Affid")]
        public string Affid { get; set; }

        [XmlAttribute(AttributeName = "culture")]
        public string Culture { get; set; }

        [XmlAttribute(AttributeName = "LCID")]
        public string LCID { get; set; }
    }
}
