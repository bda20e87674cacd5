using System;
using System.Linq;
using SLRecs;

namespace Evritra.Messaging.Desktop.Ui.Utilities
{
    /// <summary>
    /// Says whether a link from a message may be opened: an absolute address whose protocol (scheme) is on the
    /// messaging plug-in's protocol white list (setting GenericMessagingPlugin.ProtocolWhiteList, e.g. "https,vantage").
    /// </summary>
    public static class ProtocolValidator
    {
        public static bool IsValidProtocol(string address)
        {
            if (!Uri.TryCreate(address, UriKind.Absolute, out var uri))
                return false;
            return SLRecsSettingsAgent.GetInstance().GetProtocolWhiteList()
                .Any(p => string.Equals(p.Trim().TrimEnd(':', '/'), uri.Scheme, StringComparison.OrdinalIgnoreCase));
        }
    }
}
