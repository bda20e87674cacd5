using System;
using System.IO;
using System.Security.Cryptography;
using Evritra.Modern.Utilities.Services.Logging;

namespace ElbeDex.Utilities
{
    public static class HashCalculator
    {
        /// <summary>
        /// SHA-256 of a file as lowercase hex; empty when the file cannot be read.
        /// </summary>
        public static string GetSha256OfFile(string path)
        {
            try
            {
                using (var stream = File.OpenRead(path))
                using (var sha = SHA256.Create())
                {
                    return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Logger.Log(Logger.LogSeverity.Warning, "HashCalculator: cannot read " + path, ex);
                return string.Empty;
            }
        }
    }

    public static class CVHelper
    {
        /// <summary>
        /// True when the file's signature is valid and its signer a trusted publisher.
        /// </summary>
        public static bool CheckIfTrusted(string path)
        {
            return ExternalSignatureVerifierWrapper.ValidateBinary(new FileInfo(path));
        }
    }
}
