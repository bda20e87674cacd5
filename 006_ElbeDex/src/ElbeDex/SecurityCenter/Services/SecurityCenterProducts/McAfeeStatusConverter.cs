using System.Linq;
using SecurityCenterContract.DataTypes;
using SecurityCenterContract.DataTypes.GetSecurityInformation;

namespace ElbeDex.SecurityCenter.Services.SecurityCenterProducts
{
    /// <summary>
    /// Turns the SDK's McAfee protection status into the contract's McAfeeStatus. ApplicationStatus holds the
    /// antivirus (VSO) and firewall (MPF) products, ApplicationStatusAll every product.
    /// </summary>
    public static class McAfeeStatusConverter
    {
        public static McAfeeStatus ToContract(McAfeeProtectionStatus status, string capabilities)
        {
            if (status == null)
                return null;

            var products = status.McAfeeApplicationStatus?.Items ?? new System.Collections.Generic.List<MProductDetails>();
            var subscription = status.McAfeeSubscriptionStatus;
            var promotion = status.PromotionStatistics;
            return new McAfeeStatus
            {
                ApplicationStatus = products.Where(p => p.ProductId != null && (p.ProductId.ToLowerInvariant() == "vso" || p.ProductId.ToLowerInvariant() == "mpf")).Select(ToContract).ToArray(),
                ApplicationStatusAll = products.Select(ToContract).ToArray(),
                SubscriptionStatus = subscription == null ? null : new McAfeeSubscriptionStatus
                {
                    PackageDetails = subscription.PackageDetails == null ? null : new PackageDetails
                    {
                        ProductSuiteName = subscription.PackageDetails.LocalizedProductSuiteName ?? subscription.PackageDetails.ProductSuiteName
                    },
                    RegistrationDetails = subscription.RegistrationDetails == null ? null : new RegistrationDetails
                    {
                        IsRegistrationComplete = subscription.RegistrationDetails.RegistrationCompleteStatus == 1
                    },
                    ExpiryDetails = subscription.ExpiryDetails == null ? null : new ExpiryDetails
                    {
                        IsTrial = subscription.ExpiryDetails.Trial == 1,
                        IsExpired = subscription.ExpiryDetails.Expired == 1,
                        DaysSinceExpiry = subscription.ExpiryDetails.DaysSinceExpiry,
                        DaysLeft = subscription.ExpiryDetails.DaysLeft
                    }
                },
                PromotionStatistic = promotion == null ? null : new McAfeePromotionStatistic
                {
                    InstallDetails = promotion.WssInstallDetails == null ? null : new InstallDetails
                    {
                        InstallDate = promotion.WssInstallDetails.InstallDate,
                        LatestCachedDate = promotion.WssInstallDetails.LatestCachedDate,
                        LiveData = promotion.WssInstallDetails.LiveData,
                        SVCRunning = promotion.WssInstallDetails.SVCRunning
                    },
                    StatisticDetails = promotion.Items.Select(ToContract).ToArray()
                },
                AdditionalCapabilities = capabilities
            };
        }

        /// <summary>
        /// The SDK's product status: 1 protecting, 0 not protecting; any other value is unknown.
        /// </summary>
        public static ProtectStatus ToProtectStatus(int productStatus)
        {
            switch (productStatus)
            {
                case 1:
                    return ProtectStatus.Enabled;
                case 0:
                    return ProtectStatus.Disabled;
                default:
                    return ProtectStatus.Unknown;
            }
        }

        private static McAfeeProductDetails ToContract(MProductDetails product)
        {
            return new McAfeeProductDetails
            {
                ProductName = product.LocalizedProductName ?? product.ProductName,
                ProtectionStatus = ToProtectStatus(product.ProductStatus),
                ProductId = product.ProductId,
                PromotionStatisticId = product.PromotionStatisticId,
                PromotionStatisticName = product.PromotionStatisticName,
                PromotionStatisticValue = product.PromotionStatisticValue
            };
        }
    }
}
