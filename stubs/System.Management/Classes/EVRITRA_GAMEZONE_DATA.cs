// Stand-in for the gaming firmware's WMI class EVRITRA_GAMEZONE_DATA (root\WMI), a device. Its settings (what the
// machine supports, the G-Sync and panel overdrive switches, the keyboard's feature bits and macro keys, the lighting
// owner) are kept in a file shared by every process: GAMEZONE_DATA, else gamezone.store beside this assembly, one
// "name=value" a line. A setting never written has the value of a gaming notebook with G-Sync and overdrive
// (Set* methods write Data; Get*/Is* methods read it into Data).
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    internal sealed class EVRITRA_GAMEZONE_DATA : WmiMethodClass
    {
        private static readonly Dictionary<string, int> Defaults = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            ["SupportGSync"] = 1, ["GSyncStatus"] = 1, ["SupportOD"] = 1, ["ODStatus"] = 0,
            ["Keyboardfeaturelist"] = 1 | 8 | 64, ["MacrokeyCount"] = 0, ["HardwareInfoSupportVersion"] = 1,
            ["ProductInfo"] = 1, ["Version"] = 1, ["ACFitForOC"] = 1, ["LightControlOwner"] = 0
        };

        public override string Namespace => @"root\WMI";

        public override IEnumerable<IDictionary<string, object>> Instances()
        {
            yield return new Dictionary<string, object> { ["InstanceName"] = @"ACPI\PNP0C14\0_0", ["Active"] = true };
        }

        private static string StorePath => Environment.GetEnvironmentVariable("GAMEZONE_DATA")
            ?? Path.Combine(Path.GetDirectoryName(typeof(EVRITRA_GAMEZONE_DATA).Assembly.Location), "gamezone.store");

        private static Dictionary<string, int> Load()
        {
            var settings = new Dictionary<string, int>(Defaults, StringComparer.OrdinalIgnoreCase);
            if (File.Exists(StorePath))
                foreach (var line in File.ReadAllLines(StorePath).Select(l => l.Split('=')).Where(p => p.Length == 2 && int.TryParse(p[1], out _)))
                    settings[line[0].Trim()] = int.Parse(line[1]);
            return settings;
        }

        private static void Save(Dictionary<string, int> settings) => File.WriteAllLines(StorePath, settings.Select(s => s.Key + "=" + s.Value));

        public override IDictionary<string, object> Invoke(string methodName, IDictionary<string, object> inParameters)
        {
            lock (Defaults)
            {
                var settings = Load();
                int In(string name) => inParameters.TryGetValue(name, out var value) ? Convert.ToInt32(value) : 0;
                IDictionary<string, object> Data(int value) => new Dictionary<string, object> { ["Data"] = value };
                IDictionary<string, object> Set(string name)
                {
                    settings[name] = In("Data");
                    Save(settings);
                    return new Dictionary<string, object>();
                }
                switch (methodName)
                {
                    case "IsSupportGSync": return Data(settings["SupportGSync"]);
                    case "GetGSyncStatus": return Data(settings["GSyncStatus"]);
                    case "SetGSyncStatus": return Set("GSyncStatus");
                    case "IsSupportOD": return Data(settings["SupportOD"]);
                    case "GetODStatus": return Data(settings["ODStatus"]);
                    case "SetODStatus": return Set("ODStatus");
                    case "SetLightControlOwner": Set("LightControlOwner"); return Data(1);
                    case "GetKeyboardfeaturelist": return Data(settings["Keyboardfeaturelist"]);
                    case "GetMacrokeyCount": return Data(settings["MacrokeyCount"]);
                    case "GetMacrokeyScancode":
                        return new Dictionary<string, object> { ["scancode"] = settings.TryGetValue("Macrokey" + In("idx"), out var code) ? code : 0 };
                    case "GetHardwareInfoSupportVersion": return Data(settings["HardwareInfoSupportVersion"]);
                    case "GetCpuFrequency": return Data(settings.TryGetValue("CpuFrequency", out var mhz) ? mhz : CpuMegahertz());
                    case "GetProductInfo": return Data(settings["ProductInfo"]);
                    case "GetVersion": return Data(settings["Version"]);
                    case "IsACFitForOC": return Data(settings["ACFitForOC"]);
                    default: return null;
                }
            }
        }

        private static int CpuMegahertz() => double.TryParse(ProcFile.Field("/proc/cpuinfo", "cpu MHz"), Globalization.NumberStyles.Float, Globalization.CultureInfo.InvariantCulture, out var mhz) ? (int)mhz : 0;
    }
}
