using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Contracts.Hardwareinfo;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.NerveCenterUPlugin
{
    /// <summary>
    /// Reads the machine's processor, graphics, memory and disks, and their use, from WMI.
    /// </summary>
    internal class HardwarePlugin : IHardware
    {
        private const ulong GB = 1024UL * 1024 * 1024;
        private static HardwarePlugin g_instance = null;
        private static readonly object g_lockObj = new object();

        public static HardwarePlugin GetInstance()
        {
            lock (g_lockObj)
            {
                return g_instance ?? (g_instance = new HardwarePlugin());
            }
        }

        private static List<ManagementBaseObject> Query(string className)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher(@"root\cimv2", "SELECT * FROM " + className))
                {
                    return searcher.Get().Cast<ManagementBaseObject>().ToList();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "HardwarePlugin query {0} failed: {1}", className, ex.Message);
                return new List<ManagementBaseObject>();
            }
        }

        private static string Text(ManagementBaseObject item, string name)
        {
            return item == null ? null : Convert.ToString(item[name])?.Trim();
        }

        private static ulong Number(ManagementBaseObject item, string name)
        {
            return item?[name] == null ? 0 : Convert.ToUInt64(item[name]);
        }

        public CapabilityResponse GetCapability()
        {
            var capability = new CapabilityResponse();
            if (Query("Win32_Processor").Any())
                capability.Capabilities |= CapabilityType.CpuInfoFeature | CapabilityType.UsePercentageInfoFeature;
            if (Query("Win32_VideoController").Any())
                capability.Capabilities |= CapabilityType.GpuInfoFeature;
            if (Query("Win32_PhysicalMemory").Any())
                capability.Capabilities |= CapabilityType.MemoryInfoFeature;
            if (Query("Win32_DiskDrive").Any())
                capability.Capabilities |= CapabilityType.HDDInfoFeature;
            return capability;
        }

        public HardWareMachineInfoResponseCS GetMachineInfomation()
        {
            var cpu = Query("Win32_Processor").FirstOrDefault();
            var gpu = Query("Win32_VideoController").FirstOrDefault();
            var memory = Query("Win32_PhysicalMemory");
            var disks = Query("Win32_DiskDrive");
            var info = new HardWareMachineInformationCS
            {
                cpumanufacture = Text(cpu, "Manufacturer"),
                cpuname = Text(cpu, "Name"),
                cpufrequence = cpu == null ? null : Number(cpu, "MaxClockSpeed") + "MHz",
                gpuname = Text(gpu, "Name"),
                gpumanufacture = Text(gpu, "AdapterCompatibility"),
                gpumemory = gpu == null ? null : Number(gpu, "AdapterRAM") / (1024 * 1024) + "MB",
                gpumemorytype = Text(gpu, "VideoMemoryType"),
                memorysize = memory.Count == 0 ? null : Math.Round((double)memory.Sum(m => (double)Number(m, "Capacity")) / GB) + "GB",
                memorymanufacture = Text(memory.FirstOrDefault(), "Manufacturer"),
                memorymaxfrequence = memory.Count == 0 ? null : memory.Max(m => Number(m, "Speed")) + "MHz",
                hddnub = disks.Count,
                DiskList = disks.Select(d => new HardDiskinfoCS
                {
                    hddname = Text(d, "Model"),
                    hddvolume = Math.Round((double)Number(d, "Size") / GB) + "GB",
                    hddtype = Text(d, "MediaType")
                }).ToArray()
            };
            return new HardWareMachineInfoResponseCS { Didsuccess = cpu != null ? "Success" : "Failed", hardwareinfo = info };
        }

        public GetDynamicInfoResponseCS2 GetDynamicInfo2()
        {
            var cpu = Query("Win32_Processor").FirstOrDefault();
            var os = Query("Win32_OperatingSystem").FirstOrDefault();
            ulong total = Number(os, "TotalVisibleMemorySize"), free = Number(os, "FreePhysicalMemory");
            return new GetDynamicInfoResponseCS2
            {
                cpuusefrequency = cpu == null ? null : Number(cpu, "CurrentClockSpeed") + "MHz",
                cpuUsage = cpu == null ? (int?)null : (int)Number(cpu, "LoadPercentage"),
                memoryused = os == null ? null : Math.Round((double)(total - free) * 1024 / GB, 1) + "GB",
                memoryUsage = total == 0 ? (int?)null : (int)((total - free) * 100 / total),
                disklist = Disks(Text(os, "SystemDrive")).ToArray()
            };
        }

        private IEnumerable<DiskInfo> Disks(string systemDrive)
        {
            foreach (var disk in Query("Win32_LogicalDisk"))
            {
                ulong size = Number(disk, "Size"), used = size - Number(disk, "FreeSpace");
                yield return new DiskInfo
                {
                    hddname = Text(disk, "DeviceID"),
                    capacity = (int)(size / GB),
                    useddisk = (used / GB).ToString(),
                    diskUsage = size == 0 ? "0" : (used * 100 / size).ToString(),
                    isSystemDisk = string.Equals(Text(disk, "DeviceID"), systemDrive, StringComparison.OrdinalIgnoreCase) ? "true" : "false",
                    type = "HDD"
                };
            }
        }

        /// <summary>Answers Get-DynamicHardwareUsage and Get-HardwareInformation with their XML responses.</summary>
        public string HandleRequest(string command, string request)
        {
            var keys = Contracts.Hardwareinfo.ContractConstants.Get;
            if (command == keys.CommandNameGetDynamicHardwareUsage)
            {
                var dynamic = GetDynamicInfo2();
                return Serializer.Serialize(new DynamicHardwareUsageResponse
                {
                    didSuccess = "true",
                    version = keys.ContractVersion,
                    responseList = new[]
                    {
                        new Info(keys.KeycpuUsage, Convert.ToString(dynamic.cpuUsage)),
                        new Info(keys.KeymemoryUsage, Convert.ToString(dynamic.memoryUsage)),
                        new Info(keys.Keymemoryused, dynamic.memoryused)
                    },
                    diskList = dynamic.disklist.Select(d => new[]
                    {
                        new Info(keys.Keyhddname, d.hddname), new Info(keys.Keycapacity, d.capacity.ToString()),
                        new Info(keys.Keyuseddisk, d.useddisk), new Info(keys.KeydiskUsage, d.diskUsage), new Info(keys.KeyisSystemDisk, d.isSystemDisk)
                    }).ToArray()
                });
            }
            if (command == keys.CommandNameGetHardwareInformation)
            {
                var info = GetMachineInfomation().hardwareinfo;
                return Serializer.Serialize(new HardwareInformationResponse
                {
                    didSuccess = "true",
                    version = keys.ContractVersion,
                    responseList = new[]
                    {
                        new Info(keys.Keycpuname, info.cpuname), new Info(keys.Keycpumanufacture, info.cpumanufacture),
                        new Info(keys.Keygpuname, info.gpuname), new Info(keys.Keygpumemory, info.gpumemory),
                        new Info(keys.Keymemorysize, info.memorysize), new Info(keys.Keyhddnub, info.hddnub.ToString())
                    }
                });
            }
            Logger.Log(Logger.LogSeverity.Error, "HardwarePlugin unknown command {0}", command);
            return Serializer.Serialize(new HardwareInformationResponse { didSuccess = "false", version = keys.ContractVersion });
        }
    }
}
