// Stand-in for the maker's apps API library: hashing, signed JSON tokens (JWT, RS256), the user's identity and
// HTTP clients pinned to public keys.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using EvritraAppsApi.Models.Identity;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace EvritraAppsApi.Utilities
{
    public static class SHA256Wrapper
    {
        public static string GetSha256Hash(string text)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)).Select(b => b.ToString("x2")));
        }
    }

    /// <summary>JWTs signed with RS256; the public key is the signer's X.509 certificate (base64 DER).</summary>
    public static class JwtHelper
    {
        public static bool IsJsonSigned(string token, string issuer, string audience, string publicKey)
        {
            try
            {
                var parts = token.Split('.');
                if (parts.Length != 3 || (string)JObject.Parse(Base64UrlText(parts[0]))["alg"] != "RS256")
                    return false;
                var certificate = new X509Certificate2(Convert.FromBase64String(publicKey));
                var rsa = (RSA)certificate.PublicKey.Key;
                if (!rsa.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), Base64Url(parts[2]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                    return false;
                var claims = JObject.Parse(Base64UrlText(parts[1]));
                var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                return (string)claims["iss"] == issuer && (string)claims["aud"] == audience
                    && (claims["exp"] == null || (long)claims["exp"] > now) && (claims["nbf"] == null || (long)claims["nbf"] <= now);
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException || ex is Newtonsoft.Json.JsonException || ex is ArgumentException)
            {
                return false;
            }
        }

        /// <summary>The token's payload (JSON).</summary>
        public static string Decode(string token)
        {
            return Base64UrlText(token.Split('.')[1]);
        }

        private static string Base64UrlText(string part) => Encoding.UTF8.GetString(Base64Url(part));

        private static byte[] Base64Url(string part)
        {
            var text = part.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(text.PadRight(text.Length + (4 - text.Length % 4) % 4, '='));
        }
    }

    /// <summary>The user's anonymous identity: the user id kept under HKCU\SOFTWARE\Evritra\Customer Feedback (made once).</summary>
    public class UserIdentityWrapper
    {
        private static readonly UserIdentityWrapper _instance = new UserIdentityWrapper();

        public static UserIdentityWrapper GetInstance() => _instance;

        public Task<UserIdentity> GetUserIdentityAsync()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Evritra\Customer Feedback"))
            {
                var userId = key.GetValue("UserID") as string;
                if (string.IsNullOrEmpty(userId))
                    key.SetValue("UserID", userId = Guid.NewGuid().ToString());
                return Task.FromResult(new UserIdentity { UserId = userId });
            }
        }
    }

    /// <summary>HTTP clients that accept a TLS server only when its public key (base64) is one of the given keys.</summary>
    public static class PinnedHttp
    {
        public static HttpClient CreateClient(IEnumerable<string> publicKeys)
        {
            var keys = new HashSet<string>(publicKeys ?? Enumerable.Empty<string>());
            var handler = new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) =>
                    keys.Count == 0 ? errors == SslPolicyErrors.None : keys.Contains(Convert.ToBase64String(certificate.GetPublicKey()))
            };
            return new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
        }
    }
}
