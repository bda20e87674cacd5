/*
 * Normalizes a switch status: "on" in any casing gives "on", and everything else, null included,
 * gives "off".
 */
using System;

namespace Evritra.Modern.Plugins.GamingUtilities
{
    class StringCheck
    {
        public static string CheckSwitch(string status)
        {
            if (string.Equals(status, "on", StringComparison.CurrentCultureIgnoreCase))
            {
                return "on";
            }
            else { 
                return "off";
            }
        }

    }
}
