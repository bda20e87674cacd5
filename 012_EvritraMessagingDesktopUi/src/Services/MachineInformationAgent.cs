/*
 * Loads machine information from a shared XML file under the common application data folder and
 * keeps it in memory. GetSystemInformationAsync starts the load on first use and returns the kept
 * object afterwards. A failed load gives null, and the next call tries again. Read and
 * deserialization failures are logged rather than thrown. A static accessor hands out one lazily
 * created instance.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Evritra.Modern.CoreTypes.Contracts.SystemInformation;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Messaging.Desktop.Ui.Services
{
    public class MachineInformationAgent : IMachineInformationAgent
    {
        public static MachineInformationAgent _instance;
        private MachineInformation _cachedMachineInformation;
        public static MachineInformationAgent GetInstance()
        {
            return _instance ?? (_instance = new MachineInformationAgent());
        }

        public async Task<MachineInformation> GetSystemInformationAsync()
        {
            // Only a non-null result is kept, so after a missing, empty or unreadable file each
            // call reads the file again.
            if (_cachedMachineInformation == null)
            {
                _cachedMachineInformation = await TryLoadFromFileAsync();
            }
            return _cachedMachineInformation;
        }

        /// <summary>
        /// Does its work synchronously and returns an already completed task, so the caller's await
        /// continues without waiting.
        /// </summary>
        private Task<MachineInformation> TryLoadFromFileAsync()
        {
            MachineInformation info = null;
            string pathToSharedMachineInfoFile = GetPathToSharedMachineInfoFile();
            try
            {
                if (!File.Exists(pathToSharedMachineInfoFile))
                {
                    Logger.Log(Logger.LogSeverity.Error, "SystemInfoAgent: " + pathToSharedMachineInfoFile + " not found");
                    return Task.FromResult<MachineInformation>(null);
                }
                string xml = File.ReadAllText(pathToSharedMachineInfoFile);
                if (string.IsNullOrWhiteSpace(xml))
                {
                    Logger.Log(Logger.LogSeverity.Error, "SystemInfoAgent: " + pathToSharedMachineInfoFile + " was found but empty");
                    return Task.FromResult<MachineInformation>(null);
                }
                // info is set only when deserialization returns, so any exception above leaves it
                // null for the final return.
                info = Serializer.Deserialize<MachineInformation>(xml);
            }
            catch (Exception e)
            {
                Logger.Log(e, "SystemInfoAgent: Unable to load machine information from {0}", pathToSharedMachineInfoFile ?? "null");
            }

            return Task.FromResult(info);
        }

        private static String GetPathToSharedMachineInfoFile()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                    @"Evritra\ImController\shared",
                                    "MachineInformation.xml");
        }
    }
}
