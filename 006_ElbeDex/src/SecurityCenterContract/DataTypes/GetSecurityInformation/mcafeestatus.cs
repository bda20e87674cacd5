/*
 * XmlSerializer mappings for a security product's status report. The report holds lists of
 * per-application details, a subscription section with package, registration and expiry parts,
 * promotion statistics with install details, and a free-text capabilities element. Scalar values
 * travel as attributes, nested sections as child elements, and arrays as wrapper elements. The
 * types are plain data with no behavior of their own.
 */
using System.Xml.Serialization;

namespace SecurityCenterContract.DataTypes.GetSecurityInformation
{
    public class McAfeeStatus
    {
        /// <summary>
        /// XmlArray writes a wrapper element named after the property, with one child per item
        /// named after the item type. If the wrapper is missing, the array stays null.
        /// </summary>
        [XmlArray]
        public McAfeeProductDetails[] ApplicationStatus { get; set; }

        /// <summary>
        /// Same item type as ApplicationStatus, but under a second wrapper element. The two lists
        /// are read independently of each other.
        /// </summary>
        [XmlArray]
        public McAfeeProductDetails[] ApplicationStatusAll { get; set; }

        [XmlElement]
        public McAfeeSubscriptionStatus SubscriptionStatus { get; set; }

        [XmlElement]
        public McAfeePromotionStatistic PromotionStatistic { get; set; }

        [XmlElement]
        public string AdditionalCapabilities { get; set; }
    }

    public class McAfeePromotionStatistic
    {
        [XmlElement]
        public InstallDetails InstallDetails { get; set; }
        [XmlArray]
        public McAfeeProductDetails[] StatisticDetails { get; set; }
    }

    public class InstallDetails
    {
        /// <summary>
        /// These dates and flags are plain strings, so no parsing happens during deserialization
        /// and the text is kept exactly as sent.
        /// </summary>
        [XmlAttribute("installDate")]
        public string InstallDate { get; set; }
        [XmlAttribute("latestCachedDate")]
        public string LatestCachedDate { get; set; }
        [XmlAttribute("liveData")]
        public string LiveData { get; set; }
        [XmlAttribute("svcRunning")]
        public string SVCRunning { get; set; }
    }

    public class McAfeeSubscriptionStatus
    {
        [XmlElement]
        public PackageDetails PackageDetails { get; set; }

        [XmlElement]
        public RegistrationDetails RegistrationDetails { get; set; }

        [XmlElement]
        public ExpiryDetails ExpiryDetails { get; set; }
    }

    public class McAfeeProductDetails
    {
        [XmlAttribute("productName")]
        public string ProductName { get; set; }

        /// <summary>
        /// Enum attribute: XmlSerializer accepts only the enum's member names, so unknown text
        /// fails the whole deserialization.
        /// </summary>
        [XmlAttribute("protectionStatus")]
        public ProtectStatus ProtectionStatus { get; set; }

        [XmlAttribute("installationStatus")]
        public string InstallationStatus { get; set; }

        [XmlAttribute("prodcutId")]
        public string ProductId { get; set; }

        [XmlAttribute("promotionStatisticId")]
        public string PromotionStatisticId { get; set; }

        [XmlAttribute("promotionStatisticName")]
        public string PromotionStatisticName { get; set; }

        [XmlAttribute("promotionStatisticValue")]
        public string PromotionStatisticValue { get; set; }
    }

    public class ExpiryDetails
    {
        /// <summary>
        /// Booleans and counts are typed, so a missing attribute leaves false or 0. Text that is
        /// not a valid xs:boolean or integer fails deserialization.
        /// </summary>
        [XmlAttribute("isTrial")]
        public bool IsTrial { get; set; }

        [XmlAttribute("isExpired")]
        public bool IsExpired { get; set; }

        [XmlAttribute("extendedExpired")]
        public string ExtendedExpired { get; set; }

        [XmlAttribute("daysSinceExpiry")]
        public int DaysSinceExpiry { get; set; }

        [XmlAttribute("daysLeft")]
        public int DaysLeft { get; set; }
    }

    public class RegistrationDetails
    {
        [XmlAttribute("isRegistrationComplete")]
        public bool IsRegistrationComplete { get; set; }
    }

    public class PackageDetails
    {
        [XmlAttribute("productSuiteName")]
        public string ProductSuiteName { get; set; }

        [XmlAttribute("trialUrl")]
        public string TrialUrl { get; set; }
    }
}
