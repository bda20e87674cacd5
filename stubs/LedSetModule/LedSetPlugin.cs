// Stand-in for LedSetModule.dll, the keyboard lighting driver library of the gaming system plug-in (a device). The
// machine's lighting has the zones ZoneNames in profiles 1-3 (0: lighting off); each profile lights every zone, and
// a zone can be left unlit in a profile (SetandSaveLedStatus is where the edited profile is saved; the request
// carries no zone here, so nothing changes). As the driver does, the profile set and the brightness (0-3) are
// written to the registry (LedSettingsPlugin\Profile\LedProfileID, Brightness\LedBrightnessLevel), where a reader
// of the lighting finds them.
using System;
using System.Linq;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Contracts.LedSet;
using Microsoft.Win32;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    public class LedSetPlugin
    {
        private const string Data = @"HKEY_LOCAL_MACHINE\SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\LedSettingsPlugin\";
        private static readonly string[] ZoneNames = { "Keyboard", "Logo" };
        private const int Profiles = 3;
        private const int MaxBrightness = 3;

        private static GamingZoneCommonResponse Result(bool success) => new GamingZoneCommonResponse { Didsuccess = success ? "Success" : "Failed" };

        private static LedInformationResponseCS Profile(int id) => new LedInformationResponseCS
        {
            StatusList = id >= 1 && id <= Profiles ? ZoneNames.Select(z => new LedInformationCS { type = z }).ToArray() : new LedInformationCS[0]
        };

        public LedCapabiltyResponse GetCapability() => new LedCapabiltyResponse
        {
            StatusList = new[]
            {
                new Status { Key = "LedDriver", Value = "1" },
                new Status { Key = "GPUDriver", Value = "1" },
                new Status { Key = "ledlayoutversion", Value = "1" }
            }
        };

        public LedAllInformation GetCapabilityByWMI() => new LedAllInformation();

        public GamingZoneCommonResponse SetandSaveLedStatus(LedInformationRequestCS request) => Result(request != null);

        /// <summary>Lights a profile (0 turns the lighting off); an unknown profile changes nothing.</summary>
        public LedInformationResponseCS SetLedProfileID(LedSetProfileIDRequestCS request)
        {
            if (request == null || request.profileid < 0 || request.profileid > Profiles)
                return new LedInformationResponseCS();
            if (!request.iseditmode)
                Registry.SetValue(Data + "Profile", "LedProfileID", request.profileid);
            return Profile(request.profileid);
        }

        public LedInformationResponseCS ReadLedProfileByID(LedReadProfileRequestCS request) => Profile(request?.profileid ?? -1);

        public LedInformationResponseCS SetLedDefaultProfileByID(LedReadProfileRequestCS request) => Profile(request?.profileid ?? -1);

        public GamingZoneCommonResponse SetLedBrightnessStatus(LedBrightnessRequestCS request)
        {
            if (request == null || request.nbrightness < 0 || request.nbrightness > MaxBrightness)
                return Result(false);
            Registry.SetValue(Data + "Brightness", "LedBrightnessLevel", request.nbrightness);
            return Result(true);
        }

        /// <summary>Re-sends the lighting's refresh rate to the keyboard after a resume: there is no keyboard to send it to here.</summary>
        public void SetLedFrequency() { }
    }
}
