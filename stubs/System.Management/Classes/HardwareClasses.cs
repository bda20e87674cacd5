// Stand-in for WMI's hardware classes in root\cimv2 (Win32_Processor, Win32_VideoController, Win32_PhysicalMemory,
// Win32_DiskDrive, Win32_LogicalDisk, Win32_OperatingSystem). Processor, memory and disks are this machine's, read when
// the model starts (/proc/cpuinfo, /proc/meminfo, /proc/stat, the mounted drives); the display adapter is a stand-in.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace System.Management
{
    internal static class ProcFile
    {
        /// <summary>The first "name : value" line of a /proc file with the name given; empty when there is none.</summary>
        public static string Field(string path, string name)
        {
            try
            {
                var line = File.ReadLines(path).FirstOrDefault(l => l.Split(':')[0].Trim() == name);
                return line == null ? string.Empty : line.Substring(line.IndexOf(':') + 1).Trim();
            }
            catch (IOException)
            {
                return string.Empty;
            }
        }

        public static ulong Kilobytes(string name) => ulong.TryParse(Field("/proc/meminfo", name).Split(' ')[0], out var kb) ? kb : 0;

        /// <summary>Busy share of all processors (percent) over a tenth of a second, from /proc/stat.</summary>
        public static ushort LoadPercentage()
        {
            ulong[] Sample() => File.ReadLines("/proc/stat").First().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(ulong.Parse).ToArray();
            try
            {
                var first = Sample();
                Thread.Sleep(100);
                var second = Sample();
                double total = second.Sum(v => (double)v) - first.Sum(v => (double)v);
                double idle = second[3] + second[4] - first[3] - first[4];
                return total > 0 ? (ushort)Math.Round(100 * (total - idle) / total) : (ushort)0;
            }
            catch (IOException)
            {
                return 0;
            }
        }
    }

    internal sealed class Win32_Processor : WmiClass
    {
        public override string Namespace => @"root\cimv2";

        public override IEnumerable<IDictionary<string, object>> Instances()
        {
            uint.TryParse(ProcFile.Field("/proc/cpuinfo", "cpu MHz").Split('.')[0], out var mhz);
            yield return new Dictionary<string, object>
            {
                { "Name", ProcFile.Field("/proc/cpuinfo", "model name") }, { "Manufacturer", ProcFile.Field("/proc/cpuinfo", "vendor_id") },
                { "MaxClockSpeed", mhz }, { "CurrentClockSpeed", mhz }, { "NumberOfLogicalProcessors", (uint)Environment.ProcessorCount },
                { "LoadPercentage", ProcFile.LoadPercentage() }
            };
        }
    }

    internal sealed class Win32_VideoController : WmiClass
    {
        public override string Namespace => @"root\cimv2";

        public override IEnumerable<IDictionary<string, object>> Instances()
        {
            yield return new Dictionary<string, object>
            {
                { "Name", "Stand-in Display Adapter" }, { "AdapterCompatibility", "Stand-in" }, { "AdapterRAM", (uint)268435456 },
                { "VideoMemoryType", (ushort)2 }, { "CurrentRefreshRate", (uint)60 }
            };
        }
    }

    internal sealed class Win32_PhysicalMemory : WmiClass
    {
        public override string Namespace => @"root\cimv2";

        public override IEnumerable<IDictionary<string, object>> Instances()
        {
            yield return new Dictionary<string, object>
            {
                { "Capacity", ProcFile.Kilobytes("MemTotal") * 1024 }, { "Manufacturer", "Stand-in" }, { "Speed", (uint)0 }
            };
        }
    }

    internal sealed class Win32_OperatingSystem : WmiClass
    {
        public override string Namespace => @"root\cimv2";

        public override IEnumerable<IDictionary<string, object>> Instances()
        {
            yield return new Dictionary<string, object>
            {
                { "TotalVisibleMemorySize", ProcFile.Kilobytes("MemTotal") }, { "FreePhysicalMemory", ProcFile.Kilobytes("MemAvailable") },
                { "SystemDrive", Path.GetPathRoot(Environment.SystemDirectory.Length > 0 ? Environment.SystemDirectory : "/") }
            };
        }
    }

    /// <summary>The fixed drives that are mounted, as disks and as logical disks.</summary>
    internal sealed class Win32_DiskDrive : WmiClass
    {
        public override string Namespace => @"root\cimv2";

        internal static IEnumerable<DriveInfo> Drives() =>
            DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady && d.TotalSize > 0).GroupBy(d => d.TotalSize).Select(g => g.First());

        public override IEnumerable<IDictionary<string, object>> Instances() =>
            Drives().Select(d => (IDictionary<string, object>)new Dictionary<string, object>
            {
                { "Model", d.Name }, { "Size", (ulong)d.TotalSize }, { "MediaType", "Fixed hard disk media" }, { "DeviceID", d.Name }
            });
    }

    internal sealed class Win32_LogicalDisk : WmiClass
    {
        public override string Namespace => @"root\cimv2";

        public override IEnumerable<IDictionary<string, object>> Instances() =>
            Win32_DiskDrive.Drives().Select(d => (IDictionary<string, object>)new Dictionary<string, object>
            {
                { "DeviceID", d.Name }, { "Size", (ulong)d.TotalSize }, { "FreeSpace", (ulong)d.AvailableFreeSpace }, { "DriveType", (uint)3 }
            });
    }
}
