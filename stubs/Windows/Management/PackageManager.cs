// Stand-in for the Windows Runtime package manager: the app packages installed for a user. Installed packages
// are the subkeys (package full names, "<name>_<version>_<arch>_<resource>_<publisher id>") of the registry key
// where Windows records them: HKCU\Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppModel\Repository\Packages.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Windows.Management.Deployment
{
    public class PackageManager
    {
        private const string PackagesKey = @"Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppModel\Repository\Packages";

        /// <summary>Every package installed for the user. The full name is the key's PackageID value, as the key
        /// name loses its letter case in Mono's registry.</summary>
        public IEnumerable<Windows.ApplicationModel.Package> FindPackagesForUser(string userSecurityId)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(PackagesKey))
            {
                return key == null
                    ? Enumerable.Empty<Windows.ApplicationModel.Package>()
                    : key.GetSubKeyNames().Select(name =>
                    {
                        using (var package = key.OpenSubKey(name))
                            return new Windows.ApplicationModel.Package(package?.GetValue("PackageID") as string ?? name);
                    }).ToList();
            }
        }

        /// <summary>The packages of this family (the name and the publisher id of "<name>_<publisher id>").</summary>
        public IEnumerable<Windows.ApplicationModel.Package> FindPackagesForUser(string userSecurityId, string packageFamilyName)
        {
            if (string.IsNullOrEmpty(packageFamilyName))
                return Enumerable.Empty<Windows.ApplicationModel.Package>();
            return FindPackagesForUser(userSecurityId)
                .Where(p => string.Equals(p.Id.FamilyName, packageFamilyName, StringComparison.OrdinalIgnoreCase))
                .ToList();
        }

        /// <summary>The packages of this family installed here (for this machine's one user).</summary>
        public IEnumerable<Windows.ApplicationModel.Package> FindPackages(string packageFamilyName) => FindPackagesForUser(string.Empty, packageFamilyName);
    }
}

namespace Windows.ApplicationModel
{
    public class Package
    {
        public Package(string fullName)
        {
            var parts = fullName.Split('_');
            Id = parts.Length == 5
                ? new PackageId { FamilyName = parts[0] + "_" + parts[4], Version = PackageVersion.Parse(parts[1]) }
                : new PackageId { FamilyName = fullName };
        }

        public PackageId Id { get; }
    }

    public class PackageId
    {
        public string FamilyName { get; internal set; }

        public PackageVersion Version { get; internal set; }
    }

    /// <summary>A package's version "major.minor.build.revision" (0.0.0.0 when the full name has none).</summary>
    public struct PackageVersion
    {
        public ushort Major, Minor, Build, Revision;

        internal static PackageVersion Parse(string text)
        {
            var parts = text.Split('.').Select(p => ushort.TryParse(p, out var v) ? v : (ushort)0).Concat(new ushort[4]).ToArray();
            return new PackageVersion { Major = parts[0], Minor = parts[1], Build = parts[2], Revision = parts[3] };
        }
    }
}
