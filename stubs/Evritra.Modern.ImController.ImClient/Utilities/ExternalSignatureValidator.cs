// Stand-in for the plug-in host's client SDK: the signature checks a plug-in hands to the SDK, which the SDK
// then uses for the binaries and XML files it loads.
using System;
using System.IO;

namespace Evritra.Modern.ImController.ImClient.Utilities
{
    public static class ExternalSignatureValidator
    {
        private static Func<FileInfo, bool> ValidateBinary;
        private static Func<FileInfo, bool> ValidateXmlFile;

        public static bool IsConfigured()
        {
            return ValidateBinary != null && ValidateXmlFile != null;
        }

        public static void Configure(Func<FileInfo, bool> validateBinary, Func<FileInfo, bool> validateXmlFile)
        {
            ValidateBinary = validateBinary;
            ValidateXmlFile = validateXmlFile;
        }
    }
}
