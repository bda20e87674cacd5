/*
 * Detects a macro-key keyboard layout through WMI, records the layout type and start-button scan
 * code in the registry, and exchanges contract requests with the KeyProcess user plugin for
 * capability, clear and launch commands. Every contract call blocks on Wait until the plugin call
 * completes. The layout string found during the support check is kept in a static field and later
 * handed to metrics whenever the per-user DataCollection value changes. The monitor for that value
 * is registered only when the support check, run inside the base constructor call, succeeds.
 */
namespace Evritra.Modern.Plugins.NerveCenterSPlugin.PluginControl
{
    using System;
    using System.Management;
    using Microsoft.Win32;
    using Utilities.Services;
    using GamingUtilities;
    using static Utilities.Services.Logging.Logger;
    using Contracts.MagicYKey;
    using System.Threading.Tasks;
    using System.Threading;
    using ImController.ImClient.Models;

    class MagicYKeyControl : BaseControl
    {
        /// <summary>
        /// Static, so the value is shared by all instances. It stays empty unless getSupport sees
        /// mkey or nums, and any other supported type leaves it unchanged.
        /// </summary>
        private static string LayoutMacroKeyType = string.Empty;

        /// <summary>
        /// When the type is unsupported or any step throws, the macro-key tag is removed and false
        /// is returned. Registry writes made before an exception are kept. Otherwise it stores the
        /// type number under HKLM, and for mkey also writes the scan code through WMI. It then
        /// stores HotkeyValue and Valid under HKCU, fetches capability (blocking), tags the machine
        /// and returns true.
        /// </summary>
        public static bool getSupport()
        {
            try
            {
                RegistryHelper regKey = RegistryHelper.GetInstance();
                HardwareInfoFromWMI hardwareObj = new HardwareInfoFromWMI();
                HardwareInfoFromWMI.MacroKeyType keyType = hardwareObj.IsGetMacroKeyType();

                if (keyType == HardwareInfoFromWMI.MacroKeyType.mkey)//左右都是新型有Mkey
                {
                    LayoutMacroKeyType = "mkey";
                }
                else if (keyType == HardwareInfoFromWMI.MacroKeyType.nums)//右边传统numskey
                {
                    LayoutMacroKeyType = "numskey";
                }

                Log(LogSeverity.Info, "MagicYKey keyboardtype={0}", keyType);

                if (HardwareInfoFromWMI.MacroKeyType.unsupport != keyType)
                {
                    regKey.SetRegistryData(Registry.LocalMachine,
                        @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data" +
                        @"\MagicYKeyPlugin", "type", (int)keyType);

                    if (keyType == HardwareInfoFromWMI.MacroKeyType.mkey)
                    {
                        //write scancode into bios
                        hardwareObj.SetMacroKeyReg();
                    }
                    //write scancode into reg
                    int hotkeyvalue = hardwareObj.GetMacroStartButtonScanCode();
                    regKey.SetRegistryData(Registry.CurrentUser,
                        @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\HotKey\MagicYKey",
                        "HotkeyValue", hotkeyvalue);

                    // Valid is the inverse of the scan code check: a scan code of 0 stores 1, and
                    // any non-zero code stores 0.
                    regKey.SetRegistryData(Registry.CurrentUser,
                        @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\HotKey\MagicYKey",
                        "Valid", (hotkeyvalue == 0) ? 1 : 0);

                    //call uwp to get fuction type, and record layout info for metrics
                    GetCapability();

                    //write reg to applicableto
                    Task.Run(() =>
                    {
                        RegistryHelper.GetInstance().SetRegistryData(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Evritra\ImController\Applicability\Tags",
                         "System.Profile.Gaming.MacroKey", "true");
                    });
                    return true;
                }
            }
            catch (Exception e)
            {
                Log(LogSeverity.Error, e.Message);
            }

            Task.Run(() =>
            {
                RegistryHelper.GetInstance().DeleteRegValue(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Evritra\ImController\Applicability\Tags",
                 "System.Profile.Gaming.MacroKey", true);
            });
            return false;
        }

        public MagicYKeyControl(bool gameModeSupport) : base(getSupport(), gameModeSupport)
        {
            if (isSupport())
            {
                RegisterMacroKeyDataEvent();
            }
            Log(LogSeverity.Info, "{0} bsupport={1} gameModeSupport={2}", getName(), isSupport(), getGameModeSupport());

        }
        public override string getName()
        {
            return "MagicYKey";
        }
        public override OP_TYPE getStatus()
        {
            return OP_TYPE.None;
        }
        /// <summary>
        /// Sends the capability command with an empty parameter and request type, and blocks until
        /// the user-plugin call finishes. Exceptions reach the caller, which is getSupport's or
        /// HandleEvent's catch.
        /// </summary>
        private static void GetCapability()
        {
            ContractRequest contractRequest = new ContractRequest
            {
                Name = ContractConstants.Get.ContractName
            };
            contractRequest.Command = new ContractCommandRequest
            {
                Name = ContractConstants.Get.CommandNameGetCapability,
                Parameter = string.Empty,
                RequestType = string.Empty
            };
            Log(LogSeverity.Info, "MagicYKeyControl UserLogon call userplugin");
            AsyncCall.callPluginFuncAsync(contractRequest, CallUserPluginType.KeyProcess).Wait();
        }
        /// <summary>
        /// Serializes a MacroName whose setting is 0 as the parameter of the clear command, then
        /// blocks until the call completes.
        /// </summary>
        public static void CallDeleteMacroKeyFile()  //call uwp to delete Macrokey file 
        {
            MacroName macro = new MacroName()
            {
                MacroNameSetting = new MacroNameSetting()
                {
                    MacroName = 0
                }
            };

            ContractRequest contractRequest = new ContractRequest
            {
                Name = ContractConstants.Get.ContractName,
                Command = new ContractCommandRequest
                {
                    Name = ContractConstants.Get.CommandNameSetClear,
                    Parameter = Serializer.Serialize(macro),
                    RequestType = string.Empty
                }
            };

            AsyncCall.callPluginFuncAsync(contractRequest, CallUserPluginType.KeyProcess).Wait();
        }
        /// <summary>
        /// There is no isSupport gate. Logon and resume both refresh capability, and uninstall
        /// clears the macro file. Exceptions are logged, and true is always returned.
        /// </summary>
        public override bool HandleEvent(EventType evtype)
        {
            try
            {
                switch (evtype)
                {
                    case EventType.UserLogon:
                        GetCapability();
                        break;
                    case EventType.SystemResume:
                        GetCapability();  //must call after UWP get lastdesktop event 
                        break;
                    case EventType.VangtageUninstall:
                        CallDeleteMacroKeyFile();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                Log(LogSeverity.Error, e.Message);
            }
            return true;
        }
        /// <summary>
        /// optype is ignored. When CheckVantage passes, a launch command is sent and awaited
        /// synchronously, and true is returned either way. Exceptions from the call are not caught
        /// here.
        /// </summary>
        public override bool setStatus(OP_TYPE optype)
        {
            RegistryHelper.GetInstance();
            if (VersionCheck.GetInstance().CheckVantage())
            {
                ContractRequest contractRequest = new ContractRequest
                {
                    Name = ContractConstants.Get.ContractName,
                    Command = new ContractCommandRequest
                    {
                        Name = ContractConstants.Get.CommandNameLaunchUWP,
                        Parameter = string.Empty,
                        RequestType = string.Empty
                    }
                };
                AsyncCall.callPluginFuncAsync(contractRequest, CallUserPluginType.KeyProcess).Wait();
            }

            return true;
        }

        
        //private methord
        private void MacroKeyDataEventHandler(object sendder, EventArrivedEventArgs e)
        {
            Log(LogSeverity.Info, "macrokey MacroKeyDataEventHandler call LayoutMacroKeyType is {0}", LayoutMacroKeyType);

            // The metric call runs on its own long-running task, so the monitor callback does not
            // wait for it.
            Task.Factory.StartNew(() => 
            {
                MetricCollection.GetInstance().MacroKeyDataEvent(LayoutMacroKeyType);
            }, CancellationToken.None
             , TaskCreationOptions.LongRunning
             , TaskScheduler.Default);
        }

        /// <summary>
        /// Unlike the other monitors in these controls, this one watches HKEY_CURRENT_USER, on the
        /// DataCollection value of the Setting key, with backslashes doubled for the WMI query.
        /// </summary>
        private void RegisterMacroKeyDataEvent()
        {
            string KeyPath = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Setting";
            KeyPath = KeyPath.Replace("\\", "\\\\");

            //monitor Datacollectionstatus status
            RegistryMonitorHelper DataCollectionSetMonitor = new RegistryMonitorHelper();
            DataCollectionSetMonitor.SetRegValueMonitor("HKEY_CURRENT_USER",
                                            KeyPath, "DataCollection",
                                            MacroKeyDataEventHandler);

        }

    }
}
