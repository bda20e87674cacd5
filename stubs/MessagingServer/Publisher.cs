// Stand-in for the messaging servers' publishing: turns a site's sources into what the servers serve, signed
// by the publisher's certificate (a .pfx with its private key). In every text file "{server}" becomes the
// servers' base URL and "{publisherCertificate}" the publisher's certificate (base64 DER).
//   config.xml          signed with an enveloped XML signature carrying the certificate;
//   <name>.payload.json  a digest's payload (JSON: iss, aud, exp, Results, ...), published as <name>: the CMS
//                        digest {Header, Payload{iss, aud, Metadata{Token}}} whose Token is the payload as a JWT (RS256);
//   anything else        copied.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace MessagingServer
{
    public static class Publisher
    {
        public static void Publish(string sourceFolder, string siteFolder, string baseUrl, string pfxPath, string password)
        {
            var certificate = new X509Certificate2(pfxPath, password, X509KeyStorageFlags.Exportable);
            sourceFolder = Path.GetFullPath(sourceFolder).TrimEnd('/');
            foreach (var source in Directory.GetFiles(sourceFolder, "*", SearchOption.AllDirectories))
            {
                var relative = source.Substring(sourceFolder.Length + 1);
                var target = Path.Combine(siteFolder, relative);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                if (source.EndsWith(".pfx", StringComparison.OrdinalIgnoreCase) || source.EndsWith(".cer", StringComparison.OrdinalIgnoreCase))
                    continue;
                var text = File.ReadAllText(source).Replace("{server}", baseUrl).Replace("{publisherCertificate}", Convert.ToBase64String(certificate.RawData));
                if (Path.GetFileName(source) == "config.xml")
                    File.WriteAllText(target, SignXml(text, certificate));
                else if (source.EndsWith(".payload.json", StringComparison.OrdinalIgnoreCase))
                    File.WriteAllText(target.Substring(0, target.Length - ".payload.json".Length), Digest(text, certificate));
                else
                    File.WriteAllText(target, text);
            }
        }

        public static string SignXml(string xml, X509Certificate2 certificate)
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(xml);
            var signed = new SignedXml(document) { SigningKey = certificate.GetRSAPrivateKey() };
            var reference = new Reference(string.Empty);
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signed.AddReference(reference);
            var keyInfo = new KeyInfo();
            keyInfo.AddClause(new KeyInfoX509Data(certificate));
            signed.KeyInfo = keyInfo;
            signed.ComputeSignature();
            document.DocumentElement.AppendChild(document.ImportNode(signed.GetXml(), true));
            return document.OuterXml;
        }

        public static string Digest(string payloadJson, X509Certificate2 certificate)
        {
            var payload = JObject.Parse(payloadJson);
            var token = Jwt(payload.ToString(Newtonsoft.Json.Formatting.None), certificate);
            return new JObject
            {
                ["Header"] = new JObject { ["alg"] = "RS256", ["typ"] = "JWT" },
                ["Payload"] = new JObject { ["iss"] = payload["iss"], ["aud"] = payload["aud"], ["Metadata"] = new JObject { ["Token"] = token, ["Count"] = (payload["Results"] as JArray)?.Count ?? 0 } }
            }.ToString();
        }

        public static string Jwt(string payloadJson, X509Certificate2 certificate)
        {
            var unsigned = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"RS256\",\"typ\":\"JWT\"}")) + "." + Base64Url(Encoding.UTF8.GetBytes(payloadJson));
            var signature = certificate.GetRSAPrivateKey().SignData(Encoding.ASCII.GetBytes(unsigned), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return unsigned + "." + Base64Url(signature);
        }

        private static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
