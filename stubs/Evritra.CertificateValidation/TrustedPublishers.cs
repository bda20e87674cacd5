// Stand-in for the maker's certificate validation library: which signers this machine trusts.
// A signer is trusted when its certificate is in the TrustedPublisher certificate store of the current user
// or of the machine and is within its validity period. Under Mono these stores are folders of certificate
// files (~/.config/.mono/certs/TrustedPublisher and /usr/share/.mono/certs/TrustedPublisher).
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Evritra.CertificateValidation
{
    internal static class TrustedPublishers
    {
        public static TrustStatus StatusOf(X509Certificate2 signer)
        {
            if (signer == null || DateTime.Now < signer.NotBefore || DateTime.Now > signer.NotAfter)
                return TrustStatus.UntrustedPublisher;
            foreach (var location in new[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine })
            {
                var store = new X509Store(StoreName.TrustedPublisher, location);
                try
                {
                    store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                    if (store.Certificates.Find(X509FindType.FindByThumbprint, signer.Thumbprint, false).Count > 0)
                        return TrustStatus.Trusted;
                }
                catch (CryptographicException)
                {
                }
                finally
                {
                    store.Close();
                }
            }
            return TrustStatus.UntrustedPublisher;
        }
    }
}
