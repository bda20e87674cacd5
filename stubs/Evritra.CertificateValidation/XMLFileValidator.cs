// Stand-in for the maker's certificate validation library: the signature check of an XML file.
// The file carries an enveloped XML signature (an XML-DSig Signature element whose reference is the whole
// document, URI "") with the signer's certificate in its KeyInfo. The file is trusted when the signature
// matches the document and the signer is a trusted publisher (see TrustedPublishers).
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Evritra.CertificateValidation
{
    public class XMLFileValidator
    {
        public TrustStatus GetTrustStatus(string path)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(path);
            return GetTrustStatus(doc);
        }

        public TrustStatus GetTrustStatus(XmlDocument doc)
        {
            var signatures = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count == 0)
                return TrustStatus.NotSigned;
            var signed = new SignedXml(doc);
            signed.LoadXml((XmlElement)signatures[0]);

            X509Certificate2 signer = null;
            foreach (KeyInfoClause clause in signed.KeyInfo)
            {
                if (clause is KeyInfoX509Data data && data.Certificates != null && data.Certificates.Count > 0)
                    signer = (X509Certificate2)data.Certificates[0];
            }
            if (signer == null)
                return TrustStatus.NotSigned;
            foreach (Reference reference in signed.SignedInfo.References)
            {
                if (reference.Uri != "")
                    return TrustStatus.BadSignature;
            }
            if (!signed.CheckSignature(signer, true))
                return TrustStatus.BadSignature;
            return TrustedPublishers.StatusOf(signer);
        }
    }
}
