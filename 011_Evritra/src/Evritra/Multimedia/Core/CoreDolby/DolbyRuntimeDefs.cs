/*
 * Lookup tables for audio profiles. Profiles and Pcee3sProfileNumber map the numbers 0 to 5 to
 * display names and back, and because no comparer is given, a name key must match exactly,
 * including case.
 */
using System;
using System.Collections.Generic;

using Evritra.Multimedia.Core.CoreDolby;

namespace Evritra.Multimedia.Core.CoreDolby
{
	public static class DolbyRuntimeDefs
	{
		public static Dictionary<int, String> Profiles = new Dictionary<int, string>
		{
			{ 0, "Off" },
			{ 1, "Normal (Conexant)" },
			{ 2, "Cinema" },
			{ 3, "Music" },
			{ 4, "Surround (Game)" },
			{ 5, "Voice (VoIP)" },
		};
		
		public static Dictionary<string, int> Pcee3sProfileNumber = new Dictionary<string, int>
		{
			{ "Off", 0 },
			{ "Normal (Conexant)", 1 },
			{ "Cinema", 2 },
			{ "Music", 3 },
			{ "Surround (Game)", 4 },
			{ "Voice (VoIP)", 5 },
		};

		/// <summary>
		/// Each key joins a prefix and a number with a semicolon. For example, "EQSPKR;3" gives
		/// "Music", and ProfileNameToProfileNumber turns that back into "3". Unknown, Notsupport
		/// and Error have no entry there.
		/// </summary>
		public static Dictionary<String, String> ProfileFriendlyName = new Dictionary<String, String>
		{
			{ "DS1;0", "Unknown" },
			{ "EQSPKR;0", "Movie" },
			{ "EQSPKR;1", "Voip" },
			{ "EQSPKR;2", "Unknown" },
			{ "EQSPKR;3", "Music" },
			{ "EQSPKR;4", "Games" },
			{ "EQSPKR;5", "Dynamic" },
			{ "EQSPKR;6", "Unknown" },
			{ "EQSPKR;7", "Unknown" },
			{ "EQSPKR;8", "Unknown" },
			{ "EQSPKR;255", "Notsupport" },
			{ "EQSPKR;-1", "Error" },
		};

		public static Dictionary<String, String> ProfileNameToProfileNumber = new Dictionary<string, string>
		{
			{ "Movie", "0" },
			{ "Voip", "1" },
			{ "Music", "3" },
			{ "Games", "4" },
			{ "Dynamic", "5" },
		};
	}
}
