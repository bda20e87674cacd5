/*
 * Translates between thermal modes and the three power-scheme GUIDs in PowerPlanConst.
 * SetPowerPlan activates the scheme mapped to a ThermalStatus through Win32.PowerSetActiveScheme.
 * GetThermalModeByActivePowPlan reads the active scheme through Win32.PowerGetActiveScheme and
 * maps it back. Only Quiet, Balance and Performance have schemes; any other status fails, and any
 * other GUID maps to NA.
 */
using Evritra.Modern.Contracts.FanCooling;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin.PluginControl
{
    public class PowerPlanConst
    {
        /// <summary>
        /// These three GUIDs are the only ones that either direction of the mapping recognizes.
        /// </summary>
        public static Guid HighPerformance = new Guid("52521609-efc9-4268-b9ba-67dea73f18b2");
        public static Guid Balance = new Guid("85d583c5-cf2e-4197-80fd-3789a227a72c");
        public static Guid Quiet = new Guid("16edbccd-dee9-4ec4-ace5-2f0b5f2a8975");
    }

    internal class PowerPlan
    {
        private Dictionary<ThermalStatus, Guid> _Thermal2PowPlanMap;
        public PowerPlan()
        {    
            // The map pairs Quiet with Quiet, Balance with Balance, and Performance with
            // HighPerformance; no other ThermalStatus has an entry.
            _Thermal2PowPlanMap= new Dictionary<ThermalStatus, Guid>();
            _Thermal2PowPlanMap[ThermalStatus.Quiet] = PowerPlanConst.Quiet;
            _Thermal2PowPlanMap[ThermalStatus.Balance] = PowerPlanConst.Balance;
            _Thermal2PowPlanMap[ThermalStatus.Performance] = PowerPlanConst.HighPerformance;
        }

        private bool IsPowerPlanVaild(Guid planid)
        {
            if(planid == PowerPlanConst.HighPerformance) return true;
            if(planid == PowerPlanConst.Balance) return true;
            if (planid == PowerPlanConst.Quiet) return true;
            return false;
        }

        private Guid GetActiveGuid()
        {
            Guid actGuid = Guid.Empty;
            IntPtr pGuid = IntPtr.Zero;
            // A nonzero return means failure and leaves Guid.Empty, which later maps to NA. On
            // success the GUID is copied out of the native buffer into a managed value, and the
            // buffer is then freed.
            if (Win32.PowerGetActiveScheme(IntPtr.Zero, out pGuid) == 0)
            {
                actGuid = (Guid)Marshal.PtrToStructure(pGuid, typeof(Guid));
                Marshal.FreeHGlobal(pGuid);
            }
            return actGuid;
        }

        /// <summary>
        /// Set PowerPlan by Thermalstaus
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public bool SetPowerPlan(ThermalStatus mode)
        {
            // For example, ThermalStatus.Balance activates PowerPlanConst.Balance and returns true
            // if the call returns 0. NA, or any status without a map entry, returns false without
            // calling Windows.
            if(_Thermal2PowPlanMap.ContainsKey(mode))
            {
                Guid guid = _Thermal2PowPlanMap[mode];
                if (Win32.PowerSetActiveScheme(IntPtr.Zero, ref guid) != 0)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Thermalstatus by PowerPlan's guid
        /// </summary>
        /// <param name="planid"></param>
        /// <returns></returns>
        public ThermalStatus GetThermalModeByPowPlan(Guid planid)
        {
            // This is the reverse of the constructor's map. An unrecognized GUID, including
            // Guid.Empty from a failed read, gives NA.
            if (!IsPowerPlanVaild(planid)) return ThermalStatus.NA;
            if (planid == PowerPlanConst.HighPerformance) return ThermalStatus.Performance;
            if (planid == PowerPlanConst.Balance) return ThermalStatus.Balance;
            if (planid == PowerPlanConst.Quiet) return ThermalStatus.Quiet;
            return ThermalStatus.NA;
        }

        /// <summary>
        /// Get ThermalMode by active PowerPlan
        /// </summary>
        /// <returns></returns>
        public ThermalStatus GetThermalModeByActivePowPlan()
        {
            Guid guid= GetActiveGuid();
            return GetThermalModeByPowPlan(guid);
        }

    }
}
