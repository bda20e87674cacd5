// Stand-in for the maker's certificate validation library: the result of a signature check.
// The parts name the one passing result in three ways; all three are the same value.
namespace Evritra.CertificateValidation
{
    public enum TrustStatus
    {
        Trusted = 0,
        VALID = Trusted,
        TRUST_E_SUCCESS = Trusted,
        NotSigned,
        BadSignature,
        UntrustedPublisher
    }
}
