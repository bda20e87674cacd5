// Stand-in for OverClockHelper.dll, the overclocking driver library of the gaming system plug-in (a device): the
// machine overclocks its processor, graphics card and memory. As the driver does, it writes the processor OC mode
// and the reason it was switched (1: a game, 0: otherwise) to the registry (OverClockPlugin events); the graphics
// and memory OC modes and the tuning parameters are kept in a file shared by every process (OVERCLOCK_STORE, else
// overclock.store beside this library).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Contracts.OverClock;
using Microsoft.Win32;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    public class OverClockStore
    {
        public bool GpuOC { get; set; }
        public bool MemoryOC { get; set; }
        public OverClockParameterList Parameters { get; set; }
    }

    public class OverClockHelper
    {
        private const string Events = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\OverClockPlugin\";

        private static string StorePath => Environment.GetEnvironmentVariable("OVERCLOCK_STORE")
            ?? Path.Combine(Path.GetDirectoryName(typeof(OverClockHelper).Assembly.Location), "overclock.store");

        private static OverClockStore Load()
        {
            if (File.Exists(StorePath))
                using (var reader = File.OpenText(StorePath))
                    return (OverClockStore)new XmlSerializer(typeof(OverClockStore)).Deserialize(reader);
            return new OverClockStore { Parameters = DefaultParameters() };
        }

        private static void Save(OverClockStore store)
        {
            using (var writer = File.CreateText(StorePath))
                new XmlSerializer(typeof(OverClockStore)).Serialize(writer, store);
        }

        /// <summary>The tuning parameters before any is written: processor turbo ratio and graphics core offset.</summary>
        private static OverClockParameterList DefaultParameters() => new OverClockParameterList
        {
            cpuParameterList = new List<OverClockParameterItem> { new OverClockParameterItem { tuneId = 34, defaultValue = "45", OCValue = "45", minValue = "8" } },
            gpuParameterList = new List<OverClockParameterItem> { new OverClockParameterItem { tuneId = 1, defaultValue = "0", OCValue = "0", minValue = "0" } }
        };

        private static GamingZoneCommonResponse Result(bool success) => new GamingZoneCommonResponse { Didsuccess = success ? "Success" : "Failed" };

        public CapabilityResponse GetCapability(ReservedInformation info)
        {
            var response = new CapabilityResponse();
            foreach (var feature in new[] { "CpuOCfeature", "GpuOCfeature", "MemOCfeature" })
                response.capabilityList.Add(new Capability { Key = feature, Value = "true" });
            return response;
        }

        public OverClockSetStatus GetOCStatus(ReservedInformation info) => new OverClockSetStatus { GPUOCState = Load().GpuOC ? "On" : "Off" };

        public GamingZoneCommonResponse SetOCStatus(OverClockSetRequest request)
        {
            if (request?.OCMode == null)
                return Result(false);
            var store = Load();
            store.GpuOC = request.OCMode.Value;
            Save(store);
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + Events + "OCOnOffReasonEvent", "Reason", request.Reason == "GameTrigger" ? 1 : 0);
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + Events + "OCModeChangeEvent", "OCMode", request.OCMode.Value ? 1 : 0);
            return Result(true);
        }

        public OverClockMemoryOCStatus GetMemOCStatus() => new OverClockMemoryOCStatus { OCMode = Load().MemoryOC };

        public GamingZoneCommonResponse SetMemOCStatus(OverClockSetRequest request)
        {
            if (request?.OCMode == null)
                return Result(false);
            var store = Load();
            store.MemoryOC = request.OCMode.Value;
            Save(store);
            return Result(true);
        }

        /// <summary>The tuning service and the graphics driver the overclocking works through: both installed.</summary>
        public DriverStatus GetDriverStatus() => new DriverStatus
        {
            GamingCommonListItem = new[] { new GamingCommonListItem { Key = "XtuService", Value = "Install" }, new GamingCommonListItem { Key = "nvDriver", Value = "Install" } }
        };

        public OverClockParameterList GetOCParameters(ReservedInformation info) => Load().Parameters;

        /// <summary>Takes the OC value of each known parameter (by tune id); a value below the parameter's minimum fails.</summary>
        public GamingZoneCommonResponse SetOCParameters(OverClockParameterList parameters)
        {
            var store = Load();
            var known = store.Parameters.cpuParameterList.Concat(store.Parameters.gpuParameterList).ToList();
            var items = (parameters?.cpuParameterList ?? new List<OverClockParameterItem>()).Concat(parameters?.gpuParameterList ?? new List<OverClockParameterItem>()).ToList();
            foreach (var item in items)
            {
                var target = known.FirstOrDefault(k => k.tuneId == item.tuneId);
                if (target == null || !int.TryParse(item.OCValue, out var value) || value < int.Parse(target.minValue))
                    return Result(false);
                target.OCValue = item.OCValue;
            }
            Save(store);
            return Result(items.Count > 0);
        }
    }
}
