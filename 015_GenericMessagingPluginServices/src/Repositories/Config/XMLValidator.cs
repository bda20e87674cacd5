/*
 * Provides static XML helpers. TryParseXml reports whether a string loads as XML. Two IsXmlSigned
 * overloads, one for a file path and one for a loaded XmlDocument, ask XMLFileValidator for a
 * trust status. Each method catches every exception, logs it and returns false, so callers only
 * ever see a boolean.
 */
using System;
using System.Xml;
using Evritra.CertificateValidation;
using Evritra.Modern.ImController.ImClient;
using Evritra.Modern.Utilities.Services.Logging;

namespace GenericMessagingPlugin.Services.Repositories.Config
{
    class XMLValidator : XmlDocument
    {
        /// <summary>
        /// Tests whether the specified string is parsable as XML
        /// </summary>
        /// <param name="xml">XML string</param>
        /// <returns></returns>
        public static bool TryParseXml(string xml)
        {
            // Returns true only when LoadXml succeeds; a null or malformed string lands in one of
            // the catches and gives false.
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(xml);
                return true;
            }
            catch(XmlException ex)
            {
                Logger.Log(Logger.LogSeverity.Error, $"XMLValidator: Exception while validating xml", ex);
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, $"XMLValidator: Exception while validating xml. ErrMsg:" + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Check if specify file is signed with a trusted certificate.
        /// </summary>
        /// <param name="filePath">full path to file</param>
        /// <returns></returns>
        public static bool IsXmlSigned(string filePath)
        {
            try
            {
                // A null or blank path returns false without calling the validator.
                if (!string.IsNullOrWhiteSpace(filePath))
                {
                    XMLFileValidator validator = new XMLFileValidator();
                    // Only TrustStatus.Trusted counts as signed; any other status gives false.
                    return (validator.GetTrustStatus(filePath) == TrustStatus.Trusted);
                }
            }
            catch(Exception ex)
            {
                Logger.Log(ex, $"XMLValidator: exception thrown trying to verify an XML file at {filePath} is signed.");
            }
            return false;
        }

        /// <summary>
        /// Check if specify document is signed with a trusted certificate.
        /// </summary>
        /// <param name="doc">XmlDocument to be validated</param>
        /// <returns></returns>
        public static bool IsXmlSigned(XmlDocument doc)
        {
            try
            {
                // ConfigAgent uses this overload on the document it loaded with whitespace
                // preserved; a null document returns false.
                if (doc != null)
                {
                    XMLFileValidator validator = new XMLFileValidator();
                    return (validator.GetTrustStatus(doc) == TrustStatus.Trusted);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, $"XMLValidator: exception thrown trying to verify an XmlDocument object is signed.");
            }
            return false;
        }
    }
}
