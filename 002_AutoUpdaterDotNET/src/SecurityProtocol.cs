/*
 * Removes SSL3, TLS 1.0 and TLS 1.1 from the process-wide ServicePointManager setting when any of
 * them is enabled, keeping the other flags. If nothing remains, TLS 1.2 is enabled. For example,
 * Tls|Tls12 becomes Tls12, and Ssl3|Tls becomes Tls12. SystemDefault (0) contains none of these
 * flags and is left as it is.
 */
using System;

namespace AutoUpdaterDotNET
{
    class SecurityProtocol
    {
        // supply onlly for compatibility with windows7
        public static void SetSecurityProtocol() {
            // Any exception from reading or setting the protocol is ignored, and the setting stays
            // unchanged.
            try
            {
                var protocol = System.Net.ServicePointManager.SecurityProtocol;
                if (protocol.HasFlag(System.Net.SecurityProtocolType.Ssl3) ||
                    protocol.HasFlag(System.Net.SecurityProtocolType.Tls) ||
                    protocol.HasFlag(System.Net.SecurityProtocolType.Tls11))
                {
                    protocol &= ~(System.Net.SecurityProtocolType.Ssl3 | System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11);
                    if(protocol == 0) { protocol |= System.Net.SecurityProtocolType.Tls12;  }
                    System.Net.ServicePointManager.SecurityProtocol = protocol;
                }
            }
            catch(Exception) { }
        }
    }
}
