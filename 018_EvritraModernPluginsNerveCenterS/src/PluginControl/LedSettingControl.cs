/*
 * Detects whether the machine supports gaming lighting, records its device class as an
 * applicability tag in the registry, and re-applies the stored lighting profile and brightness
 * after resume or logoff. Support is decided once by the static check passed to the base
 * constructor. Only when that check passes does the constructor start watching the profile-change
 * registry value, whose handler goes back through HandleEvent to notify the LED agent. The restore
 * path reads the profile ID from that watched value and the brightness from plugin data, then
 * pushes both through the LED agent singleton.
 */
namespace Evritra.Modern.Plugins.NerveCenterSPlugin.PluginControl
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management;
    using System.Threading;
    using System.Threading.Tasks;
    using Contracts.LedSet;
    using GamingUtilities;
    using Microsoft.Win32;
    using Utilities.Services;
    using static Utilities.Services.Logging.Logger;

    class LedSettingControl : BaseControl
    {
        /// <summary>
        /// Set while RestoreLighting runs, so a second resume that arrives during its sleeps
        /// returns at once instead of running a second restore alongside it. Both the normal exit
        /// and the catch clear it, so a failed restore does not block later ones.
        /// </summary>
        private bool bIsSetting = false;

        /// <summary>
        /// getSupportAsync runs before the base constructor, and the profile-change monitor is only
        /// registered when it reports support.
        /// </summary>
        public LedSettingControl(bool gameModeSupport) : base(getSupportAsync(), gameModeSupport)
        {
            if (isSupport())
            {
                RegisterLedProfileChangeEvent();
            }
            Log(LogSeverity.Info, "{0} bsupport={1} gameModeSupport={2}", getName(), isSupport(), getGameModeSupport());
        }

        /// <summary>
        /// Returns true whenever the capability list has entries. An empty list removes the
        /// lighting tag and returns false, and any exception is logged and also gives false. The
        /// tag value comes from the status entries: ledlayoutversion "2" gives notebook, "1", "3",
        /// "4" or "5" give desktop-tower, and that becomes desktop-memory when a non-empty
        /// MemoryPanelType entry is present. For example, version "4" with any MemoryPanelType
        /// value writes desktop-memory. Any other version still returns true but writes no tag.
        /// </summary>
        public static bool getSupportAsync()
        {
            try
            {
                LedCapabiltyResponse capabilitStatusResponse = LedSettingsAgent.GetInstance().GetCapability();

                if (capabilitStatusResponse.StatusList.Count() == 0)
                {
                    // The tag removal is queued on a pool task and not awaited, so this check
                    // returns false without waiting for it, and a failure inside the task is not
                    // seen here.
                    Task.Run(() => 
                    {
                        RegistryHelper.GetInstance().DeleteRegValue(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Evritra\ImController\Applicability\Tags",
                        "System.Profile.Gaming.Lighting", true);
                    });
                    return false;
                }

                string deviceTag = "false";
                if ((capabilitStatusResponse.StatusList != null) && (capabilitStatusResponse.StatusList.Count() > 0))
                {
                    // Defaults to "0" when no ledlayoutversion entry exists. That matches no
                    // branch below, so deviceTag keeps its "false" sentinel. If several entries
                    // carry the key, the last one wins.
                    string type = "0";
                    bool memory = false;
                    foreach (Status s in capabilitStatusResponse.StatusList)
                    {
                        if (s.Key == "ledlayoutversion")
                        {
                            type = s.Value;
                        }

                        if ((s.Key == "MemoryPanelType") && (s.Value != ""))
                        {
                            memory = true;
                        }
                    }

                    if (type == "2")
                        deviceTag = "notebook";
                    else if ((type == "1") || (type == "3") || (type == "4") || (type == "5"))
                    {
                        deviceTag = "desktop-tower";
                        if (memory)
                            deviceTag = "desktop-memory";
                    }
                    //support lighting;
                    //write reg to applicableto
                    if (deviceTag != "false")
                    {
                        // "false" here is a sentinel string, not a bool. Like the removal above,
                        // the tag write runs on an unawaited task.
                        Task.Run(() =>
                        {
                            RegistryHelper.GetInstance().SetRegistryData(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Evritra\ImController\Applicability\Tags",
                            "System.Profile.Gaming.Lighting", deviceTag);
                        });
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Log(LogSeverity.Error, e.Message);
            }
            return false;
        }
        public override string getName()
        {
            return "LedSettingControl";
        }
        public override OP_TYPE getStatus()
        {
            return OP_TYPE.None;
        }

        /// <summary>
        /// 有时led Profile会重置，需要来恢复
        /// 恢复方式照函数所说，不要改
        /// </summary>
        private void RestoreLighting()
        {
            try
            {
                // The restore sequence is: wait 5 s, make the WMI ownership call, set the LED
                // frequency, wait 1 s, re-apply the stored profile, wait 1 s, and re-send the
                // stored brightness. That adds up to about 7 s of sleeping on the calling thread.
                if (bIsSetting == false)
                {
                    HardwareInfoFromWMI hardWareInfo;
                    hardWareInfo = new HardwareInfoFromWMI();
                    bIsSetting = true;
                    //resume时，灯会左右摇晃
                    //画圈刚結束，wmi服务需要一些时间才能恢复，再set会导致电脑息屏
                    //目前画圈3-5秒后开始执行
                    Thread.Sleep(5 * 1000);
                    // A new WMI helper is created on each restore, and this ownership call comes
                    // before any LED agent call in the sequence.
                    hardWareInfo.SetLightingControlOwner(1);

                    LedSettingsAgent agent = LedSettingsAgent.GetInstance();
                    agent.SetLedFrequency();
                    Thread.Sleep(1000);
                    // -1 means the watched registry value was absent (see getLedProfileID), so no
                    // profile is re-applied.
                    int id = getLedProfileID();
                    if (id != -1)
                    {
                        //ready work around for led profile reset
                        setLedProfile(id);
                    }
                    Thread.Sleep(1000);
                    Log(LogSeverity.Info, "led SystemResume currentId {0}", id);

                    int laVal = 0;
                    // Brightness is only re-sent when the read reports success. On failure laVal
                    // stays 0 and is not used.
                    if (RegistryHelper.GetInstance().GetRegistryInt(Registry.LocalMachine,
                        @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data" +
                        @"\LedSettingsPlugin\Brightness", "LedBrightnessLevel", ref laVal))
                    {
                        Log(LogSeverity.Info, "led SystemResume brightness {0}", laVal);
                        LedBrightnessRequestCS ledbrightnessrequest = new LedBrightnessRequestCS
                        {
                            nbrightness = laVal
                        };
                        
                        //Workround for brightness reset
                        agent.SetLedBrightnessStatus(ledbrightnessrequest);
                    }                    
                                        
                    bIsSetting = false;
                }
            }
            catch (Exception e)
            {
                bIsSetting = false;
                Log(LogSeverity.Error, e.Message);
            }
        }

        /// <summary>
        /// Unsupported machines get true with no work done. Resume starts the slow restore in the
        /// background, logoff re-applies the profile synchronously on the caller's thread, and a
        /// profile change is forwarded to the agent.
        /// </summary>
        public override bool HandleEvent(EventType evtype)
        {
            if (isSupport() == false)
            {
                return true;
            }
            switch (evtype)
            {
                case EventType.SystemResume:
                    {
                        // LongRunning asks the default scheduler for a dedicated thread, so the
                        // roughly 7 s of Thread.Sleep in RestoreLighting does not hold a pool
                        // thread, and HandleEvent returns at once.
                        Task.Factory.StartNew(() => { RestoreLighting(); }
                            , CancellationToken.None
                            , TaskCreationOptions.LongRunning
                            , TaskScheduler.Default);
                    }
                    break;
                case EventType.UserLogoff:
                    {
                        //ready work around for led profile reset
                        int id = getLedProfileID();
                        if (id != -1)
                        {
                            setLedProfile(id);
                        }
                    }
                    break;
                case EventType.LedProfileChange:
                    LedSettingsAgent.GetInstance().TriggerLEDProfileChangeEvent();
                    break;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Sends the ID with edit mode off. It returns true when the agent call does not throw and
        /// false after logging an exception. Neither caller checks the result.
        /// </summary>
        private bool setLedProfile(int id)
        {
            try
            {
                LedSettingsAgent agent = LedSettingsAgent.GetInstance();
                //0- static
                //1- storm
                //2- Dynamic
                LedSetProfileIDRequestCS ledSetProfileIDRequest = new LedSetProfileIDRequestCS
                {
                    profileid = id,
                    iseditmode = false
                };
                agent.SetLedProfileID(ledSetProfileIDRequest);

                return true;
            }
            catch (Exception e)
            {
                Log(LogSeverity.Error, e.Message);
            }
            return false;
        }

        /// <summary>
        /// CreateSubKey opens the key, creating it if it is missing. The stored value is cast to
        /// int, and -1 is returned when the value is absent. The raw value is logged even when it
        /// is null.
        /// </summary>
        private int getLedProfileID()
        {
            int id = (-1);
            RegistryKey key = Registry.LocalMachine.CreateSubKey(LedRegString.RegLedProfileChangePath);
            if (key != null)
            {
                object val = key.GetValue(LedRegString.RegLedProfileChangeValue);
                if (val != null)
                {
                    id = (int)val;
                }

                Log(LogSeverity.Info, "LedProfileVaule: " + val);
                key.Close();
            }
            return id;
        }

        /// <summary>
        /// Nothing is switched here; every request reports success.
        /// </summary>
        public override bool setStatus(OP_TYPE optype)
        {
            return true;
        }

        /// <summary>
        /// Raised by the registry monitor when the watched value changes. The value is read only
        /// for the log. Routing through HandleEvent means the support check applies before the
        /// agent is notified.
        /// </summary>
        private void LedProfileChangeEventHandler(object sender, EventArrivedEventArgs e)
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(LedRegString.RegLedProfileChangePath);
            if (key != null)
            {
                object val = key.GetValue(LedRegString.RegLedProfileChangeValue);
                Log(LogSeverity.Info, "Led profile status RegisterChange, Vaule: " + val);
                HandleEvent(EventType.LedProfileChange);
                key.Close();
            }
        }

        private void RegisterLedProfileChangeEvent()
        {
            string strKey = LedRegString.RegLedProfileChangePath;
            // WMI query strings treat a backslash as an escape character, so each one in the path
            // is doubled before the monitor receives it.
            strKey = strKey.Replace("\\", "\\\\");

            //listen led profile change event
            //register event not support key tree
            RegistryMonitorHelper ledProfileChangeEvtMonitor = new RegistryMonitorHelper();
            // The hive is passed by name, and only this single value is watched, not the key tree.
            ledProfileChangeEvtMonitor.SetRegValueMonitor("HKEY_LOCAL_MACHINE",
                                            strKey,
                                            LedRegString.RegLedProfileChangeValue,
                                            LedProfileChangeEventHandler);
        }

        /// <summary>
        /// Reads LedProfileID from plugin data, which is a different key from the watched
        /// profile-change value. ID 3 reports "off". IDs 0–2 read that profile from the agent and
        /// concatenate each entry's type, each wrapped in quotes with no separator. If the read
        /// fails, lpID stays 0 and profile 0 is reported. Any ID outside 0–3 adds nothing to the
        /// list.
        /// </summary>
        public override void GetDataCollectionString(ref List<string> statusList)
        {
            if (isSupport() == false)
            {
                return;
            }
            string msg = "";
            int lpID = 0;
            RegistryHelper.GetInstance().GetRegistryInt(Registry.LocalMachine,
                @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data" +
                @"\LedSettingsPlugin\Profile", "LedProfileID", ref lpID);
            if (3 == lpID)
            {
                // There are no placeholders, so Format simply returns the literal fragment.
                msg = string.Format(@"""name"":""Lighting""" + @", ""value"":""off"""); 
                statusList.Add(msg);
                return;
            }
            else if ((lpID >= 0) && (lpID < 3))
            {
                
                LedReadProfileRequestCS ledInfo = new LedReadProfileRequestCS
                {
                    profileid = lpID
                };

                //get current light presets from embedded controller
                LedInformationResponseCS ledInfoResponse = LedSettingsAgent.GetInstance().ReadLedProfileByID(ledInfo);
                string value = "";
                foreach (LedInformationCS ledInfoItem in ledInfoResponse.StatusList)
                {
                    value += @"""";
                    value += ledInfoItem.type;
                    value += @""""; 
                }

                msg = string.Format(@"""name"":""Lighting""" + @", ""value"":""{0}""", value);
                statusList.Add(msg);
                return;
            }            
        }
    }
}
