/*
 * Gives a lazily created shared instance that forwards every hardware query to
 * HardwarePlugin.GetInstance(). The dynamic info reply is the only one it changes: its
 * memusefrequency field is overwritten with "0".
 */
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Contracts.Hardwareinfo;

namespace Evritra.Modern.Plugins.NerveCenterUPlugin
{
    internal class HardwareAgent : IHardware
    {
        public static HardwareAgent GetInstance()
        {
            // This is double-checked locking. The outer check skips the lock once the instance
            // exists. The inner check stops two threads that both saw null from each building an
            // instance.
            if (g_instance == null)
            {
                lock (g_lockObj)
                {
                    if (g_instance == null)
                    {
                        g_instance = new HardwareAgent();
                    }
                }
            }

            return g_instance;
        }

        public CapabilityResponse GetCapability()
        {
            return HardwarePlugin.GetInstance().GetCapability();
        }

        public HardWareMachineInfoResponseCS GetMachineInfomation()
        {
            return HardwarePlugin.GetInstance().GetMachineInfomation();
        }

        public GetDynamicInfoResponseCS2 GetDynamicInfo2()
        {
            GetDynamicInfoResponseCS2 response;
            response = HardwarePlugin.GetInstance().GetDynamicInfo2();
            // Whatever memory frequency the plugin reported is replaced by "0" on the object it
            // returned, before that object goes back to the caller.
            response.memusefrequency = "0";
            return response;
        }

        public string HandleRequest(string command, string request)
        {
            // The command and its parameter are passed through unchanged, and the plugin's raw
            // string is returned as is.
            return HardwarePlugin.GetInstance().HandleRequest(command, request);
        }

        private static HardwareAgent g_instance = null;
        private static object g_lockObj = new object();
    }
}
