/*
 * Hardware-info feature control whose only real work happens in getSupport during construction.
 * That method resets two registry values to 0, asks HardwareInfoFromWMI to record hardware-info
 * support, and returns its answer. All other members return fixed values.
 */
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services.Logging;
using Microsoft.Win32;
using System;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin.PluginControl
{
    internal class HardwareInfoControl : BaseControl
    {
        public static bool getSupport()
        {
            try
            {
                var registryHelper = RegistryHelper.GetInstance();
                var request = new HardwareInfoFromWMI();
                // Both values are reset to 0 before SetHardwareInfoSupport runs, so if that call
                // throws they stay at 0. The exception is logged and support is reported as false.
                registryHelper.SetRegistryData(Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\HardwareInfoPlugin", "GetHardwareInfoSupportVersion", 0);
                registryHelper.SetRegistryData(Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\HardwareInfoPlugin", "GetCpuFrequency", 0);
                return request.SetHardwareInfoSupport();
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, e.Message);
            }
            return false;
        }
        public HardwareInfoControl(bool gameModeSupport) : base(getSupport(), gameModeSupport)
        {
        }

        public override string getName()
        {
            return "HardwareInfo";
        }

        public override OP_TYPE getStatus()
        {
            return OP_TYPE.None;
        }

        public override bool HandleEvent(EventType evtype)
        {
            return true;
        }

        public override bool setStatus(OP_TYPE optype)
        {
            return true;

        }

    }
}
