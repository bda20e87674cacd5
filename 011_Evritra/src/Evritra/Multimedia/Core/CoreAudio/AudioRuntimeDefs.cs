/*
 * Lookup tables that turn raw audio command values into display text: a state code, a feature
 * abbreviation and an EQ preset index each map to a label.
 */
using System;
using System.Collections.Generic;

namespace Evritra.Multimedia.Core.CoreAudio
{
    public static class AudioRuntimeDefs
    {
        /// <summary>
        /// 255 marks not supported in both this table and the EQ table. Reading a code that is
        /// absent through the indexer throws KeyNotFoundException, while TryGetValue avoids that.
        /// </summary>
        public static Dictionary<int, string> AudioCommandState = new Dictionary<int, string>
        {
            {0, "Disabled"},
            {1, "Enabled"},
            {255, "Not supported"}
        };

        /// <summary>
        /// Keys are compared ordinally with case ignored, so "BF" and "bf" find the same entry; the
        /// other two tables use int keys.
        /// </summary>
        public static Dictionary<string, string> AudioInterface = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"bf", "Beam forming"},
            {"ff", "Far field pickup"},
            {"vr", "Voice recognition"},
            {"fm", "Fortemedia addon"},
            {"db", "Dolby addon"},
            {"kn", "Keyboard noise suppression"},
            {"ns", "Noise suppression"},
            {"dm", "Disable microphone effect"},
            {"ve", "Voice effect"},
            {"ss", "Speaker swap"},
            {"ess", "External speaker swap"},
            {"pwr", "Dolby power state"},
            {"eqhp", "Headphone EQ"},
            {"eqspkr", "Speaker EQ"},
            {"dps", "Dynamic Profile Supported"}
        };

        /// <summary>
        /// Indexes 0 through 8 map to preset labels, and 255 is the not-supported marker.
        /// </summary>
        public static Dictionary<int, string> EQDescription = new Dictionary<int, string>
        {
            {0, "Movie (Normal)"},
            {1, "VoIP (Voice)"},
            {2, "P2 (Custom)"},
            {3, "Music (Jazz)"},
            {4, "Game (Dance)"},
            {5, "Intelligent/Dynamic (Concert)"},
            {6, "P4 (Classic)"},
            {7, "P5 (TBD)"},
            {8, "P6 (TBD)"},
            {255, "Not supported"}
        };
    }
}
