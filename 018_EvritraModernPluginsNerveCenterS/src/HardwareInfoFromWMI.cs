using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.Linq;
using System.Management;
using Microsoft.Win32;
using System.Windows;
using System.Runtime.InteropServices;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    class HardwareInfoFromWMI
    {
        private static int featurelist;

        [DllImport("user32.dll")]
        private static extern int MapVirtualKey(int uCode, int uMapType);

        /// GetWMIObj
        public static ManagementObjectCollection GetWMIObj(string objStr)
        {
            ManagementScope scope = new ManagementScope("ROOT\\WMI");
            scope.Connect();
            ObjectQuery query = new ObjectQuery(objStr);
            using (ManagementObjectSearcher luObjSearcher = new ManagementObjectSearcher(scope, query))
            {
                return luObjSearcher.Get();
            }
        }

        /// GetObjectValue
        public static int GetObjectValue(ManagementObject mo, string methodStr, string methodObjStr)
        {
            int nRet = 0;
            ManagementBaseObject inObj = null;
            nRet = Convert.ToInt32(mo.InvokeMethod(methodStr, inObj, null).Properties[methodObjStr].Value);
            Logger.Log(Logger.LogSeverity.Debug, "WMI GetObjectValue method={0} data={1}", methodStr, nRet);
            return nRet;
        }

        public int SetObjectValue(ManagementObject mo, string methodStr, string methodObjStr, string methodParameterObj, int methodParameterObjValue)
        {
            int nRet = 0;
            ManagementBaseObject inObj = null;
            ManagementBaseObject outObj = null;

            inObj = mo.GetMethodParameters(methodStr);
            inObj[methodParameterObj] = methodParameterObjValue;
            outObj = mo.InvokeMethod(methodStr, inObj, null);
            if ((outObj != null) && (methodObjStr != ""))
            {
                nRet = Convert.ToInt32(outObj.Properties[methodObjStr].Value);
            }

            return nRet;
        }

        public bool IsSupportLedSwitchButton()
        {
            int nRet = 0;
            try
            {
                foreach (ManagementObject mo in HardwareInfoFromWMI.GetWMIObj("SELECT * FROM EVRITRA_GAMEZONE_DATA"))
                {
                    nRet = GetObjectValue(mo, "GetKeyboardfeaturelist", "Data");
                    Logger.Log(Logger.LogSeverity.Debug, "Led feature from WMI:\n{0}", nRet);
                    Console.WriteLine(mo);
                    break;
                }
            }
            catch
            {
                Logger.Log(Logger.LogSeverity.Error, "Get led feature failed!");
                return false;
            }

            if ((nRet & 64) > 0)
            {
                // Support
                return true;
            }
            else
            {
                return false;
            }
        }

        /// GetKeyboardfeaturelist
        public int GetKeyboardfeaturelist()
        {
            if (featurelist != 0)
            {
                return featurelist;
            }

            try
            {
                foreach (ManagementObject mo in HardwareInfoFromWMI.GetWMIObj("SELECT * FROM EVRITRA_GAMEZONE_DATA"))
                {
                    featurelist = GetObjectValue(mo, "GetKeyboardfeaturelist", "Data");
                    Logger.Log(Logger.LogSeverity.Debug, "Keyboard feature list from WMI:\n{0}", featurelist);
                    Console.WriteLine(mo);
                    break;
                }
            }
            catch
            {
                Logger.Log(Logger.LogSeverity.Debug, "Get Keyboard feature failed!");
            }

            return featurelist;
        }
        public bool IsSupportGameRecordButton()
        {
            int featurelist = GetKeyboardfeaturelist();
            RegistryHelper.GetInstance().SetRegistryData(Registry.CurrentUser, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\HotKey\\VideoCapture", "Valid", (featurelist & 1) == 1 ? 0 : 1);

            // check record game bit 
            if ((featurelist & 1) != 1)
            {
                // Not support
                return false;
            }
            return true;
        }
        public MacroKeyType IsGetMacroKeyType()
        {
            int featurelist = GetKeyboardfeaturelist();
            // check M key bit 
            if ((featurelist & 8) == 8)
            {
                return MacroKeyType.mkey;
            }

            // check numlock key bit 
            if ((featurelist & 16) == 16)
            {
                return MacroKeyType.nums;
            }

            return MacroKeyType.unsupport;
        }

        public enum MacroKeyType
        {
            unsupport,
            mkey,
            nums
        }
        public int GetMacroStartButtonScanCode()
        {
            if ((GetKeyboardfeaturelist() & 32) == 32)
            {
                try
                {
                    foreach (ManagementObject mo in HardwareInfoFromWMI.GetWMIObj("SELECT * FROM EVRITRA_GAMEZONE_DATA"))
                    {
                        int startscanCode = 0;
                        startscanCode = SetObjectValue(mo, "GetMacrokeyScancode", "scancode", "idx", 241);

                        Logger.Log(Logger.LogSeverity.Debug, "HardwareInfoFromWMI GetMacrokeyScancode={0}", startscanCode);
                        int virtualCode = MapVirtualKey(startscanCode, 1);
                        return virtualCode;
                    }
                }
                catch
                {
                    Logger.Log(Logger.LogSeverity.Error, "HardwareInfoFromWMI IsSupportMacroStartButton failed!");
                }
            }
            return 0;
        }
        public void SetMacroKeyReg()
        {
            int scanCode = 0;
            int keyCount = 0;

            try
            {
                foreach (ManagementObject mo in HardwareInfoFromWMI.GetWMIObj("SELECT * FROM EVRITRA_GAMEZONE_DATA"))
                {
                    keyCount = GetObjectValue(mo, "GetMacrokeyCount", "Data");
                    string macrokeyinfo = keyCount.ToString();
                    RegistryHelper itemsHelper = RegistryHelper.GetInstance();
                    for (int i = 1; i <= keyCount; i++)
                    {
                        macrokeyinfo += ",";
                        scanCode = SetObjectValue(mo, "GetMacrokeyScancode", "scancode", "idx", i);
                        scanCode = MapVirtualKey(scanCode, 1);
                        macrokeyinfo += scanCode.ToString();
                    }
                    itemsHelper.SetRegistryData(Registry.LocalMachine, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Data\\MagicYKeyPlugin", "keyinfo", macrokeyinfo);
                    break;
                }
            }
            catch
            {
                Logger.Log(Logger.LogSeverity.Error, "HardwareInfoFromWMI SetMacroKeyReg failed!");
            }
        }
        /// SetHardwareInfoSupport
        public bool SetHardwareInfoSupport()
        {
            int cpuFrequency = 0;
            int issupport = 0;
            try
            {
                foreach (ManagementObject mo in HardwareInfoFromWMI.GetWMIObj("SELECT * FROM EVRITRA_GAMEZONE_DATA"))
                {
                    RegistryHelper itemsHelper = RegistryHelper.GetInstance();
                    issupport = GetObjectValue(mo, "GetHardwareInfoSupportVersion", "Data");
                    itemsHelper.SetRegistryData(Registry.LocalMachine, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Data\\HardwareInfoPlugin", "GetHardwareInfoSupportVersion", issupport);

                    cpuFrequency = GetObjectValue(mo, "GetCpuFrequency", "Data");
                    itemsHelper.SetRegistryData(Registry.LocalMachine, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Data\\HardwareInfoPlugin", "GetCpuFrequency", cpuFrequency);
                    Logger.Log(Logger.LogSeverity.Debug, "HardwareInfoFromWMI SetHardwareInfoSupport issupport = {0} cpuFrequency= {1}", issupport, cpuFrequency);
                    return true;
                }
            }
            catch
            {
                Logger.Log(Logger.LogSeverity.Warning, "HardwareInfoFromWMI SetHardwareInfoSupport failed!");
                return false;
            }
            return false;
        }

        public bool IsSupportGSync()
        {
            int val = 0;
            try
            {
                foreach (ManagementObject mo in HardwareInfoFromWMI.GetWMIObj("SELECT * FROM EVRITRA_GAMEZONE_DATA"))
                {
                    val = GetObjectValue(mo, "IsSupportGSync", "Data");
                    break;
                }
            }
            catch
            {
                Logger.Log(Logger.LogSeverity.Error, "Get GSync IsSupport feature failed!");
                return false;
            }

            if (val < 1)
            {
                // Not Support
                return false;
            }

            return true;
        }

        public UInt32 GetGSyncStatus()
        {
            UInt32 status = 0;
            try
            {
                foreach (ManagementObject mo in HardwareInfoFromWMI.GetWMIObj("SELECT * FROM EVRITRA_GAMEZONE_DATA"))
                {
                    status = (UInt32)GetObjectValue(mo, "GetGSyncStatus", "Data");
                    break;
                }
            }
            catch
            {
                Logger.Log(Logger.LogSeverity.Error, "Get GSyncStatus feature failed!");
            }

            return status;
        }

        public bool SetGSyncStatus(UInt32 status)
        {
            try
            {
                foreach (ManagementObject mo in HardwareInfoFromWMI.GetWMIObj("SELECT * FROM EVRITRA_GAMEZONE_DATA"))
                {
                    SetObjectValue(mo, "SetGSyncStatus", "", "Data", (int)status);
                    return true;
                }
            }
            catch
            {
                Logger.Log(Logger.LogSeverity.Error, "Set GSyncStatus feature failed!");
            }

            return false;
        }

        public bool IsSupportOverDrive()
        {
            int val = 0;
            try
            {
                foreach (ManagementObject mo in HardwareInfoFromWMI.GetWMIObj("SELECT * FROM EVRITRA_GAMEZONE_DATA"))
                {
                    val = GetObjectValue(mo, "IsSupportOD", "Data");
                    break;
                }
            }
            catch
            {
                Logger.Log(Logger.LogSeverity.Error, "Get OverDrive IsSupport feature failed!");
                return false;
            }

            if (val < 1)
            {
                // Not Support
                return false;
            }

            return true;
        }

        public UInt32 GetOverDriveStatus()
        {
            UInt32 status = 0;
            try
            {
                foreach (ManagementObject mo in HardwareInfoFromWMI.GetWMIObj("SELECT * FROM EVRITRA_GAMEZONE_DATA"))
                {
                    status = (UInt32)GetObjectValue(mo, "GetODStatus", "Data");
                    break;
                }
            }
            catch
            {
                Logger.Log(Logger.LogSeverity.Error, "Get OverDrive feature failed!");
            }

            return status;
        }

        public bool SetOverDriveStatus(bool status)
        {
            try
            {
                foreach (ManagementObject mo in HardwareInfoFromWMI.GetWMIObj("SELECT * FROM EVRITRA_GAMEZONE_DATA"))
                {
                    SetObjectValue(mo, "SetODStatus", "", "Data", status ? 1 : 0); //int 0:disable 1:enable
                    return true;
                }
            }
            catch
            {
                Logger.Log(Logger.LogSeverity.Error, "Set OverDrive feature failed!");
            }

            return false;
        }

        public bool SetLightingControlOwner(UInt32 id)
        {
            try
            {
                foreach (ManagementObject mo in HardwareInfoFromWMI.GetWMIObj("SELECT * FROM EVRITRA_GAMEZONE_DATA"))
                {
                    SetObjectValue(mo, "SetLightControlOwner", "Data", "Data", (int)id);
                    Logger.Log(Logger.LogSeverity.Debug, "Set Lighting Control Owner done!");
                    return true;
                }
            }
            catch
            {
                Logger.Log(Logger.LogSeverity.Error, "Set Lighting Control Owner feature failed!");
            }

            return false;
        }
        #region LiteGaming
        public static int GetProductInfo()
        {
            try
            {
                foreach (ManagementObject mo in HardwareInfoFromWMI.GetWMIObj("SELECT * FROM EVRITRA_GAMEZONE_DATA"))
                {
                    return GetObjectValue(mo, "GetProductInfo", "Data");
                }
            }
            catch
            {
                Logger.Log(Logger.LogSeverity.Error, "GetProductInfo failed!");

            }
            return 0;
        }
        public static int GetVersion()
        {
            try
            {
                foreach (ManagementObject mo in HardwareInfoFromWMI.GetWMIObj("SELECT * FROM EVRITRA_GAMEZONE_DATA"))
                {
                    return GetObjectValue(mo, "GetVersion", "Data");

                }
            }
            catch
            {
                Logger.Log(Logger.LogSeverity.Error, "GetVersion failed!");

            }
            return 0;
        }
        public static bool IsLiteGaming()
        {
            int productNo = GetProductInfo();
            if ((productNo == 2) || (productNo == 101))
            {
                return true;
            }
            return false;
        }



        public enum ChassisTypes
        {
            Other = 0x01,
            Unknown = 0x02,
            Desktop = 0x03,
            LowProfileDesktop = 0x04,
            PizzaBox = 0x05,
            MiniTower = 0x06,
            Tower = 0x07,
            Portable = 0x08,
            Laptop = 0x09,
            Notebook = 0x0A,
            Handheld = 0x0B,
            DockingStation = 0x0C,
            AllInOne = 0x0D,
            SubNotebook = 0x0E,
            SpaceSaving = 0x0F,
            LunchBox = 0x10,
            MainSystemChassis = 0x11,
            ExpansionChassis = 0x12,
            SubChassis = 0x13,
            BusExpansionChassis = 0x14,
            PeripheralChassis = 0x15,
            StorageChassis = 0x16,
            RackMountChassis = 0x17,
            SealedCasePC = 0x18
        }
        public static ChassisTypes GetCurrentChassisType()
        {
            ManagementClass osClass = null;
            try
            {
                osClass = new ManagementClass("Win32_SystemEnclosure");
                ManagementObjectCollection moc = osClass.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    Array chassisTypesArray = (Array)mo["ChassisTypes"];
                    foreach (ushort type in chassisTypesArray)
                    {
                        if (type > 0 && type < 25)
                        {
                            osClass.Dispose();

                            return (ChassisTypes)type;
                        }
                    }
                }
            }
            catch
            {
                Logger.Log(Logger.LogSeverity.Error, "GetCurrentChassisType throw exception!");

            }
            if (osClass != null)
            {
                osClass.Dispose();
            }
            return ChassisTypes.Unknown;
        }

        public static bool IsDesktop()
        {
            if (GetCurrentChassisType() == ChassisTypes.Desktop)
                return true;

            return false;
        }
        #endregion

        public static bool IsACFitForOC()
        {
            int val = 0;
            try
            {
                foreach (ManagementObject mo in HardwareInfoFromWMI.GetWMIObj("SELECT * FROM EVRITRA_GAMEZONE_DATA"))
                {
                    val = GetObjectValue(mo, "IsACFitForOC", "Data");
                    break;
                }
            }
            catch
            {
                Logger.Log(Logger.LogSeverity.Debug, "Get IsACFitForOC failed!");
                return true;
            }

            if (val < 1)
            {
                return false;
            }

            return true;
        }

        //wmi event
        public class WMIEvent
        {
            ManagementEventWatcher wmi_watcher = null;
            string wmi_key = "";

            public void Start(string scope, string query, string key, EventArrivedEventHandler callback)
            {
                if (wmi_watcher != null)
                    return;

                try
                {
                    ManagementScope _scope = new ManagementScope(scope);
                    _scope.Connect();
                    WqlEventQuery _query = new WqlEventQuery(query);
                    wmi_watcher = new ManagementEventWatcher(_scope, _query);
                    wmi_key = key;
                    wmi_watcher.EventArrived += callback;
                    wmi_watcher.Start();
                }
                catch (Exception ex)
                {
                    Logger.Log(Logger.LogSeverity.Debug, "WMIEvent Start exception " + ex.Message);
                    if (wmi_watcher != null)
                    {
                        wmi_watcher.EventArrived -= callback;
                        wmi_watcher.Dispose();
                    }
                    wmi_watcher = null;
                }
            }

            public void Stop()
            {
                if (wmi_watcher == null)
                    return;

                wmi_watcher.Stop();
                wmi_watcher.Dispose();
                wmi_watcher = null;
            }
        }

    }
}
