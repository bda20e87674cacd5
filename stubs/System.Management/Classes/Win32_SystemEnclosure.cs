// Stand-in for WMI's Win32_SystemEnclosure (root\cimv2): this machine's chassis type, from the firmware's DMI table
// (/sys/class/dmi/id/chassis_type); 2 (Unknown) where the machine shows none.
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    internal sealed class Win32_SystemEnclosure : WmiClass
    {
        public override string Namespace => @"root\cimv2";

        public override IEnumerable<IDictionary<string, object>> Instances()
        {
            ushort chassisType = 2;
            try
            {
                ushort.TryParse(File.ReadAllText("/sys/class/dmi/id/chassis_type").Trim(), out chassisType);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            yield return new Dictionary<string, object> { ["Tag"] = "System Enclosure 0", ["ChassisTypes"] = new[] { chassisType } };
        }
    }
}
