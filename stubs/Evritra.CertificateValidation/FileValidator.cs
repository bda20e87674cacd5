// Stand-in for the maker's certificate validation library: the signature check of a file or script.
// A PowerShell script (.ps1, .psm1, .psd1) carries its signature at its end, as comment lines between
// "# SIG # Begin signature block" and "# SIG # End signature block": the base64 of a detached PKCS#7
// signature over the script's bytes before that block. Any other file has its detached PKCS#7 signature
// (DER) beside it, in "<file>.p7s". The file is trusted when the signature matches its content and the
// signer is a trusted publisher (see TrustedPublishers).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Text;

namespace Evritra.CertificateValidation
{
    public static class FileValidator
    {
        private const string BeginBlock = "# SIG # Begin signature block";
        private const string EndBlock = "# SIG # End signature block";

        public static TrustStatus GetTrustStatus(string path)
        {
            byte[] content = File.ReadAllBytes(path);
            byte[] signature;
            string extension = Path.GetExtension(path).ToLowerInvariant();
            if (extension == ".ps1" || extension == ".psm1" || extension == ".psd1")
            {
                string text = Encoding.UTF8.GetString(content);
                int begin = text.IndexOf(BeginBlock, StringComparison.Ordinal);
                int end = text.IndexOf(EndBlock, StringComparison.Ordinal);
                if (begin < 0 || end < begin)
                    return TrustStatus.NotSigned;
                string block = text.Substring(begin + BeginBlock.Length, end - begin - BeginBlock.Length);
                try
                {
                    signature = Convert.FromBase64String(block.Replace("#", ""));
                }
                catch (FormatException)
                {
                    return TrustStatus.BadSignature;
                }
                Array.Resize(ref content, Encoding.UTF8.GetByteCount(text.Substring(0, begin)));
            }
            else
            {
                if (!File.Exists(path + ".p7s"))
                    return TrustStatus.NotSigned;
                signature = File.ReadAllBytes(path + ".p7s");
            }

            var cms = new SignedCms(new ContentInfo(content), true);
            try
            {
                cms.Decode(signature);
                cms.CheckSignature(true);
            }
            catch (CryptographicException)
            {
                return TrustStatus.BadSignature;
            }
            return TrustedPublishers.StatusOf(cms.SignerInfos[0].Certificate);
        }
    }
}
