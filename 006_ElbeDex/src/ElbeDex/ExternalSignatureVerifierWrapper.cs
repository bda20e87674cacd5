/*
 * Wraps two file trust checks as the callbacks that ExternalSignatureValidator takes, one for
 * binaries and one for XML files. Each callback returns true only when its check reports
 * TrustStatus.Trusted, and turns any exception into false.
 */
using Evritra.CertificateValidation;
using Evritra.Modern.ImController.ImClient.Utilities;
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.IO;

namespace ElbeDex
{
    public static class ExternalSignatureVerifierWrapper
    {
        public static void ConfigureIfNecessary()
        {
            // Registers once. Later calls see IsConfigured as true and leave the first callbacks
            // in place.
            if (!ExternalSignatureValidator.IsConfigured())
            {
                ExternalSignatureValidator.Configure(ValidateBinary, ValidateXmlFile);
            }
        }

        public static bool ValidateBinary(FileInfo file)
        {
            bool validated = false;
            // A null file throws here. Like any error from the checker, it is logged at Info level
            // and leaves validated false, so the caller never sees an exception.
            try
            {
                validated = FileValidator.GetTrustStatus(file.FullName) == TrustStatus.Trusted;
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Info, "ExternalSignatureVerifier: Error while validating Binary File", ex);
            }

            return validated;
        }

        public static bool ValidateXmlFile(FileInfo file)
        {
            bool validated = false;
            // The XML checker is a fresh instance per call, so no state carries over between
            // files.
            try
            {
                var fileValidator = new XMLFileValidator();
                validated = fileValidator.GetTrustStatus(file.FullName) == TrustStatus.Trusted;
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Info, "ExternalSignatureVerifier: Error while validating Xml File", ex);
            }

            return validated;
        }
    }
}
