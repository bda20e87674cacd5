using System.Threading.Tasks;
using Microsoft.Win32;

namespace ElbeDex.AutoLaunch.Service
{
    /// <summary>
    /// Facts of this machine: its machine type and model (MTM), the product name in the BIOS's system information.
    /// </summary>
    public class MachineRelatedInfoAgent
    {
        private const string BiosKey = @"HARDWARE\DESCRIPTION\System\BIOS";

        public string Mtm { get; private set; } = string.Empty;

        public Task InitializeMachineInfo()
        {
            return Task.Run(() =>
            {
                using (var bios = Registry.LocalMachine.OpenSubKey(BiosKey))
                {
                    Mtm = bios?.GetValue("SystemProductName")?.ToString() ?? string.Empty;
                }
            });
        }
    }
}
