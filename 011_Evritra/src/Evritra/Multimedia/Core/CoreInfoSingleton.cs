/*
 * Loads CoreInfo once from coreinfo.xml in CoreRuntimeDefs.AssemblyDir on the first Instance read,
 * and every GetCoreInfo call returns that same object. Any failure while opening or deserializing
 * the file is traced and logged and leaves the value null for the rest of the process, so callers
 * must handle null.
 */
using Evritra.Multimedia.Core.CoreSettings;
using Evritra.Multimedia.Core.Trace;
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Evritra.Multimedia.Core 
{
    public sealed class CoreInfoSingleton
    {
        private static readonly Lazy<CoreInfoSingleton> lazy = new Lazy<CoreInfoSingleton>(() => new CoreInfoSingleton());

        public static CoreInfoSingleton Instance => lazy.Value;

        private CoreInfo ci;

        private CoreInfoSingleton()
        {
            XmlSerializer serializer = null;
            XmlReader reader = null;
            try
            {
                serializer = new XmlSerializer(typeof(CoreInfo));
                // DTDs are skipped, external resources are not resolved, invalid XML characters
                // are not rejected, and whitespace-only nodes are dropped.
                XmlReaderSettings settings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Ignore,
                    XmlResolver = null,
                    CheckCharacters = false,
                    IgnoreWhitespace = true
                };
                reader = XmlReader.Create(System.IO.Path.Combine(CoreRuntimeDefs.AssemblyDir, "coreinfo.xml"), settings);
                ci = (CoreInfo)serializer.Deserialize(reader);
            }
            catch (Exception e)
            {
                TraceCore.Verbose(e.Message);
                TraceCore.Verbose(e.StackTrace);
                LogHelper.WriteLog("CoreInfoSingleton: " + e.Message);
                ci = null;
            }
            finally
            {
                reader?.Dispose();
            }
        }

        public CoreInfo GetCoreInfo()
        {
            return ci;
        }
    }
}
