/*
 * Tells whether an app package with a given family name is registered for the current user by
 * walking the list that PackageManager returns. Three public family-name strings are offered as
 * ready inputs.
 */
using System.Collections.Generic;
using Windows.ApplicationModel;
using Windows.Management.Deployment;

namespace TalvoFen
{
    internal static class InstallationChecker
    {
        /// <summary>
        /// Vantage main
        /// </summary>
        public static string VantageFamilyName = "E046963F.EvritraCompanion_k1h2ywk1493x8";

        /// <summary>
        /// Vantage beta
        /// </summary>
        public static string VantageBetaFamilyName = "E046963F.EvritraCompanionBeta_k1h2ywk1493x8";

        /// <summary>
        /// EvritraSettingsforEnterprise
        /// </summary>
        public static string SettingsForEnterpriseFamiliyName = "E046963F.EvritraSettingsforEnterprise_k1h2ywk1493x8";
        public static bool IsPackageInstalled(string packageName)
        {
            PackageManager packageManager = new PackageManager();
            // An empty user security ID asks for the current user's packages.
            IEnumerable<Package> packages = packageManager.FindPackagesForUser(string.Empty);
            foreach (var package in packages)
            {
                // The null-conditional chain tolerates packages without an Id. A null family name
                // matches only a null packageName.
                var familyName = package?.Id?.FamilyName;
                if (familyName == packageName)
                {
                    return true;
                }
            }
            // Also reached when the user has no packages at all.
            return false;
        }
    }
}
