/*
 * Keeps the display color temperature, an eye mode preset and a sunset-to-sunrise schedule in step
 * with caller requests, the current user's registry and system events. Init loads saved values
 * from the registry, applies them through ColorCalibration, reads location consent to decide
 * whether the schedule can run, and starts threads that watch time, display, device and registry
 * changes. GetCurrentSettings and SetCurrentSettings are the entry points, taking and returning
 * key/value SettingLists. The setters change color through ColorCalibration, save state with
 * UpdateReg and call OptInorOut, which asks the plugin manager to keep the process alive or let it
 * stop. Work coming from requests, registry notifications, the schedule timer and time changes
 * runs under the static updateLock, and regNotify is set after background changes so a waiter can
 * resync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.Runtime.InteropServices;

using Evritra.Modern.Utilities;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.ImController.ImClient.Plugin;

using VisionProtectionContract;


namespace FenvoRo
{
    public class NightLight
    {
        /// <summary>
        /// Set by GetLocationPermission according to which registry layout returned a system
        /// consent value; it stays Other when neither did.
        /// </summary>
        private enum OSVersion { Other, RS3, RS4 };
        /// <summary>
        /// 6500 is the default display value, the floor for nOOBEValueFor3, and the value
        /// nUserSetColor returns to on reset or when eye mode is off in version 3 mode.
        /// </summary>
        private static int DEFAULTOOBE = 6500;
        /// <summary>
        /// Eye mode value. Outside version 3 mode, eye mode always applies exactly this value. In
        /// degrade checks, nUserSetColor equal to 4500 is read as "eye mode on".
        /// </summary>
        private static int DEFAULTECMVALUE = 4500;
        /// <summary>
        /// Static, so every instance shares one lock. It serializes request handling, registry
        /// reloads, timer callbacks and time-change recomputation.
        /// </summary>
        private static object updateLock = new object();
       

        // os version is rs4 or later
        private static string REGKEY_LOCATION_FOR_SYSTEM_RS4 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\location";
        /// <summary>
        /// The newer layout stores a string, compared case-insensitively with "allow".
        /// </summary>
        private static string REGVAL_LOCATION_FOR_SYSTEM_RS4 = "Value";

        // os version is only rs3 
        private static string REGKEY_LOCATION_FOR_SYSTEM_RS3 = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Sensor\Overrides\{BFA794E4-F964-4FDB-90F6-51056BFE4B44}";
        /// <summary>
        /// The older layout stores an integer here; 1 is treated as enabled, and any other integer
        /// gives "deny".
        /// </summary>
        private static string REGVAL_LOCATION_FOR_SYSTEM_RS3 = "SensorPermissionState";

        /// <summary>
        /// The per-user keys are read from the 32-bit view of the current user hive, unlike the
        /// system keys, which use the 64-bit view.
        /// </summary>
        private static string REGKEY_LOCATION_FOR_CURRENT_USER_RS4 = @"Software\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\location";
        private static string REGVAL_LOCATION_FOR_CURRENT_USER_RS4 = "Value";

        private static string REGKEY_LOCATION_FOR_CURRENT_USER_RS3 = @"Software\Microsoft\Windows\CurrentVersion\DeviceAccess\Global\{BFA794E4-F964-4FDB-90F6-51056BFE4B44}";
        private static string REGVAL_LOCATION_FOR_CURRENT_USER_RS3 = "Value";

        /// <summary>
        /// Binary "Data" value that SetImmediateButton overwrites in the current user's cloud store
        /// cache.
        /// </summary>
        private static string dirt1 = @"Software\Microsoft\Windows\CurrentVersion\CloudStore\Store\Cache\DefaultAccount\$$windows.data.bluelightreduction.bluelightreductionstate\Current";
        /// <summary>
        /// The plugin's own settings key. UpdateReg writes it, and GetRegSettings and RegChanged
        /// read it back.
        /// </summary>
        private static string dirt = @"Software\Evritra\IMController\PluginData\FenvoRo";
        /// <summary>
        /// Subkey watched by StartRegMonitor. SetCurrentSettings flips FromBG here so that the
        /// watch fires.
        /// </summary>
        private static string dirtBG = @"Software\Evritra\IMController\PluginData\FenvoRo\BG";
        /// <summary>
        /// Holds nUserSetECMColor in version 3 mode and nUserSetColor otherwise. Readers delete it
        /// when it is below 1200.
        /// </summary>
        private static string regTempuserSet = "Temp_UserSet";
        /// <summary>
        /// Holds nUserSetDisplayColor. GetRegSettings uses it only in version 3 mode.
        /// </summary>
        private static string regTempDisplay = "Temp_Display";
        private static string regEyeModeState = "EyeModeState";
        private static string regMyScheduleState = "MyScheduleState";
        private static string regUserSetStatus = "UserSetECMStatus";
        private static string regOOBEValue = "OOBEValue";
        /// <summary>
        /// Stored as the string form of a bool ("True"/"False") and compared with "True" when read.
        /// </summary>
        private static string regFirstRun = "FirstRun";
        /// <summary>
        /// Also stored as "True"/"False"; anything else, including a missing value, reads as false.
        /// </summary>
        private static string regVersion3 = "Version3";
        private static string regFromBG = "FromBG";
        /// <summary>
        /// Setting keys used next to the contract constants in SettingLists. DisplayCT carries the
        /// display slider, and DisplayCTReset triggers ResetDisplay when its value is "true".
        /// </summary>
        private static string varOOBEValue = "OOBEValue";
        private static string varDisplayCT = "DisplayCT";
        private static string varDisplayCTReset = "DisplayCTReset";

        /// <summary>
        /// Set only by OptInorOut: int.MaxValue while any setting differs from its default, 1
        /// otherwise.
        /// </summary>
        public int KeepAliveMinute = 1;
        /// <summary>
        /// Upper bound accepted by SetColorTemp and the value the display slider resets to. It is
        /// at least 6500, and when loaded from the registry it is rounded down to a multiple of
        /// 100.
        /// </summary>
        private int nOOBEValueFor3 = DEFAULTOOBE;
        /// <summary>
        /// The single color value used outside version 3 mode. In version 3 mode it mirrors
        /// whichever slider is currently applied (eye mode or display).
        /// </summary>
        public int nUserSetColor = DEFAULTOOBE;
        /// <summary>
        /// Eye mode slider value used in version 3 mode; the reset value is 4500.
        /// </summary>
        public int nUserSetECMColor = DEFAULTECMVALUE;
        /// <summary>
        /// Display slider value. It starts at nOOBEValueFor3 and is applied when eye mode is off in
        /// version 3 mode.
        /// </summary>
        public int nUserSetDisplayColor = DEFAULTOOBE;
        /// <summary>
        /// Set back to -1 at the start of SetEyeMode and SetMySchedule, to 0 after a successful
        /// UpdateReg, and to an exception's HResult on failure.
        /// </summary>
        public int ErrorCode = -1; // no error
        /// <summary>
        /// Short time strings (format "t", current culture) reported to callers; empty until
        /// UpdateSunsetSunRise succeeds once.
        /// </summary>
        private string strSunrise = "";
        private string strSunset = "";

        public bool isEyeModeOn = false;
        /// <summary>
        /// True when eye mode was switched on by an explicit request. While it is set, schedule
        /// transitions to daytime leave eye mode on.
        /// </summary>
        public bool UserSetECMStatus = false;
        public bool isMyScheduleOn = false;
        /// <summary>
        /// Starts true. UpdateLocationMonitor clears it while coordinates are pending, and the
        /// waits in GetCurrentSettings and UpdateSunsetSunRise poll it for at most 10 seconds.
        /// </summary>
        private bool bLocationInit = true;
        private bool bFirstRun = true;
        /// <summary>
        /// Generation counter for CheckCT threads. Each display or device change increments it, so
        /// older checkers see a different number and stop.
        /// </summary>
        private int nUpdateNum = 0;
        /// <summary>
        /// One-shot timer (period -1) that UpdateSunsetSunRise arms for the next sunrise or sunset
        /// boundary.
        /// </summary>
        private System.Threading.Timer mScheduleTimer = null;
        private DateTime dtSunrise;
        private DateTime dtSunset;
        /// <summary>
        /// True while the schedule is on and the current time lies between sunset and the following
        /// sunrise.
        /// </summary>
        private bool bInSchedule;
        /// <summary>
        /// Set from the location consent result; UpdateSunsetSunRise does nothing while it is
        /// false.
        /// </summary>
        private bool bLocationPermission;


        private OSVersion mVersion = OSVersion.Other;

        /// <summary>
        /// Kept in fields so the delegate objects passed to
        /// PInvokeHelper.CallbackRegistryInterfaces stay referenced for the life of the instance.
        /// </summary>
        private CallbackDelegate timechangDelegate;
        private CallbackDelegate2 devicechangeDelegate;
        private ColorCalibration colorCalibration;


        /// <summary>
        /// True when the last request's Source contained "3.X" or the saved Version3 value was
        /// "True". It selects the dual-slider behavior throughout the class.
        /// </summary>
        private bool bVersion3 = false;
        /// <summary>
        /// Set by SetCurrentSettings when the previous request was version 3 and the current one is
        /// not. SetMySchedule then derives eye mode from nUserSetColor.
        /// </summary>
        private bool bDegrade = false;
        private bool bFromBG = false;
        /// <summary>
        /// Incremented for each registry notification; RegChanged acts only when its own number is
        /// still the latest.
        /// </summary>
        private uint signNum = 0;

        /// <summary>
        /// Event set after registry reloads and schedule or time recomputation so that an outside
        /// waiter can re-read settings.
        /// </summary>
        public System.Threading.EventWaitHandle regNotify;

        // from powerplan: https://msdn.microsoft.com/en-us/library/windows/desktop/ee208897.aspx
        private const uint HKEY_CURRENT_USER = 0x80000001;
        /// <summary>
        /// These four filter bits are ORed together in StartRegMonitor, so any change to names,
        /// attributes, values or security under the watched key signals the event.
        /// </summary>
        private const int REG_NOTIFY_CHANGE_NAME = 0x00000001;
        private const int REG_NOTIFY_CHANGE_ATTRIBUTES = 0x00000002;
        private const int REG_NOTIFY_CHANGE_LAST_SET = 0x00000004;
        private const int REG_NOTIFY_CHANGE_SECURITY = 0x00000008;

        /// <summary>
        /// Passed to WaitForSingleObject so the monitor thread blocks until the key changes.
        /// </summary>
        private const uint INFINITE = 0xFFFFFFFF;

        /// <summary>
        /// Returns "allow", "deny" or an empty string. The newer layout is tried first: if the
        /// system value is "allow", the current user's value decides, and any other system value
        /// gives "deny". Finding the system value marks the machine as RS4. If the result is still
        /// empty because a key or value was missing at any step, the older layout is tried, where
        /// the system value is an integer. An empty result means neither layout produced an answer.
        /// </summary>
        private string GetLocationPermission()
        {
            // Empty here means undetermined; the second block runs only while it stays empty.
            string strReturn = string.Empty;

            // get os version and location registry path 
            RegistryKey rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            if (rk != null)
            {
                // rs4 or later version detection 
                RegistryKey rkt = rk.OpenSubKey(REGKEY_LOCATION_FOR_SYSTEM_RS4, false);
                if (rkt != null)
                {
                    var v1 = rkt.GetValue(REGVAL_LOCATION_FOR_SYSTEM_RS4);
                    if (v1 != null)
                    {
                        // this machine is rs4 or later
                        mVersion = OSVersion.RS4;
                        // ToLower makes the comparison case-insensitive, so "Allow" and "ALLOW"
                        // both count as allowed.
                        if (v1.ToString().ToLower() == "allow")
                        {
                            // gps enabled, need to check current user's location registry
                            RegistryKey rkc = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
                            if (rkc != null)
                            {
                                RegistryKey rkct = rkc.OpenSubKey(REGKEY_LOCATION_FOR_CURRENT_USER_RS4, false);
                                if (rkct != null)
                                {
                                    v1 = rkct.GetValue(REGVAL_LOCATION_FOR_CURRENT_USER_RS4);
                                    if (v1 != null)
                                    {
                                        if (v1.ToString().ToLower() == "allow")
                                        {
                                            // both system and current user's locatoin is allow
                                            strReturn = "allow";
                                        }
                                        else
                                        {
                                            // current user's gps is not allow
                                            strReturn = "deny";
                                        }
                                    }
                                    else
                                    {
                                        Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, "can't find RS4 user reg value!");
                                    }
                                    rkct.Close();

                                }
                                else
                                {
                                    Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, "can't find RS4 user reg directory!");
                                }
                                rkc.Close();
                            }
                        }
                        else
                        {
                            // system location registry is not allow
                            strReturn = "deny";
                        }
                    }
                    else
                    {
                        Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, "can't find RS4 system reg value!");
                    }
                    rkt.Close();
                }
                else
                {
                    Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, "can't find RS4 system reg directory!");
                }
                // Each opened key is closed on its own branch, so the base key is closed whether
                // or not the subkey was found.
                rk.Close();
            }

            // current os version is below rs4 
            if (strReturn == string.Empty)
            {
                // only support rs3, which is 16299, if other version just deny directly 
                rk = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                if (rk != null)
                {
                    RegistryKey rkt = rk.OpenSubKey(REGKEY_LOCATION_FOR_SYSTEM_RS3, false);
                    if (rkt != null)
                    {
                        // The "as int?" cast gives null for a value that is not a DWORD, so a
                        // wrongly typed value is handled the same as a missing one.
                        int? i = rkt.GetValue(REGVAL_LOCATION_FOR_SYSTEM_RS3) as int?;
                        if (i != null)
                        {
                            mVersion = OSVersion.RS3;
                            if (i == 1)
                            {
                                // gps enabled, need to check current user's location registry
                                RegistryKey rkc = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
                                if (rkc != null)
                                {
                                    RegistryKey rkct = rkc.OpenSubKey(REGKEY_LOCATION_FOR_CURRENT_USER_RS3, false);
                                    if (rkct != null)
                                    {
                                        var v3 = rkct.GetValue(REGVAL_LOCATION_FOR_CURRENT_USER_RS3);
                                        if (v3 != null)
                                        {
                                            if (v3.ToString().ToLower() == "allow")
                                            {
                                                // both location is allow
                                                strReturn = "allow";
                                            }
                                            else
                                            {
                                                // this user's gps is deny
                                                strReturn = "deny";
                                            }
                                        }
                                        else
                                        {
                                            Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, "can't find RS3 user reg value!");
                                        }
                                        rkct.Close();
                                    }
                                    else
                                    {
                                        Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, "can't find RS3 user reg directory!");
                                    }
                                    rkc.Close();
                                }
                            }
                            else
                            {
                                // system gps is deny
                                strReturn = "deny";
                            }
                        }
                        else
                        {
                            Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, "can't find RS3 system reg value!");
                        }
                        rkt.Close();
                    }
                    else
                    {
                        Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, "can't find RS3 system reg directory!");
                    }
                    rk.Close();
                }
            }

            return strReturn;
        }

        /// <summary>
        /// Translates the consent result into schedule state. On "allow" it requests coordinates,
        /// then clears bLocationInit and polls in a background task for up to 20 seconds; when the
        /// coordinates arrive it recomputes sunrise and sunset under the lock. If they never
        /// arrive, bLocationInit stays false and later waits each give up after 10 seconds. On
        /// "deny" it stops SunTimes and turns the schedule off. An empty result is only logged.
        /// </summary>
        private void UpdateLocationMonitor()
        {
            string location = GetLocationPermission();
            if (location == "allow")
            {
                bLocationPermission = true;
                SunTimes.Instance.GetLatitude();
                // Cleared before the task starts, so callers that wait on bLocationInit block
                // until the coordinates are known or their own timeout passes.
                bLocationInit = false;
                new Task(() =>
                {
                    int nCount = 20;
                    while (nCount > 0)
                    {
                        // Both coordinates equal to 360 are treated as not yet available; any
                        // other pair ends the polling.
                        if ((SunTimes.Instance.mLatitude == 360) && (SunTimes.Instance.mLongitude == 360))
                        {
                            nCount--;
                            System.Threading.Thread.Sleep(1000);
                        }
                        else
                        {
                            Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, string.Format("latitude:{0}, longitude: {1}", SunTimes.Instance.mLatitude, SunTimes.Instance.mLongitude));
                            bLocationInit = true;
                            // Taken because this task runs alongside request handling, which also
                            // rewrites the schedule fields.
                            lock (updateLock)
                            {
                                UpdateSunsetSunRise();
                            }
                            break;
                        }
                    }
                }).Start();
            }
            else if (location == "deny")
            {
                bLocationPermission = false;
                // current gps is deny 
                SunTimes.Instance.StopWatch();
                lock (updateLock)
                {
                    // Turns off the schedule and, unless eye mode was set by the user, eye mode as
                    // well, then saves the state.
                    SetMySchedule(false);
                }

            }
            else
            {
                // never should be here 
                Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, "can't find location reg!");
            }
        }


        /// <summary>
        /// The order matters. ColorCalibration must exist before GetRegSettings reads the current
        /// value. GetRegSettings loads fields before OptInorOut judges them. Location is checked
        /// before event sources start, because their handlers recompute the schedule.
        /// </summary>
        public void Init()
        {
            // A repeated Init reuses the existing calibrator rather than creating another.
            if (colorCalibration == null)
            {
                colorCalibration = new ColorCalibration();
            }

            // get reg setting here 
            GetRegSettings();
            OptInorOut();

            UpdateLocationMonitor();

            SystemEvents.TimeChanged += SystemEvents_TimeChanged;
            SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;


            // Runs the native time-change monitor on a background thread, so it does not keep the
            // process alive.
            new Thread(() =>
            {
                PInvokeHelper.TimeChangedMonitorInterfaces(IntPtr.Zero, IntPtr.Zero, string.Empty, 0);
            }) { IsBackground = true }.Start();

            timechangDelegate = new CallbackDelegate(TimeChangedEvent);
            devicechangeDelegate = new CallbackDelegate2(DeviceChangedEvent);
            // Hands the native side the time and device callbacks; they land in TimeChangedEvent
            // and DeviceChangedEvent.
            PInvokeHelper.CallbackRegistryInterfaces(timechangDelegate, devicechangeDelegate);

            // StartRegMonitor loops forever, so it gets its own background thread.
            new Thread(() =>
            {
                StartRegMonitor();
            }) { IsBackground = true }.Start();

            Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, string.Format("OOBEValueFor3: {0} bPrevious3: {1} EyeMode State {2}, UserSetColor {3}, UserSetECMColor: {4}, MySchedule {5}", nOOBEValueFor3, bVersion3, isEyeModeOn, nUserSetColor, nUserSetECMColor, isMyScheduleOn));
        }

        /// <summary>
        /// Returns the state a caller of the given version should see. With wait set, it first
        /// polls bLocationInit for up to 50 × 200 ms = 10 seconds so that sunrise and sunset can be
        /// filled. On any exception it returns an empty SettingList.
        /// </summary>
        public SettingList GetCurrentSettings(bool wait = true, bool version3 = false)
        {
            SettingList ret = new SettingList();
            try
            {
                if (wait)
                {
                    // wait to get latitude
                    int nCount = 0;
                    while (!bLocationInit)
                    {
                        if (nCount >= 50)
                        {
                            break;
                        }
                        nCount++;
                        System.Threading.Thread.Sleep(200);
                    }
                }



                lock (updateLock)
                {
                    // Computed locally, so reading settings never changes bDegrade. Example: saved
                    // state is version 3 and the caller passes version3=false with
                    // nUserSetColor=4500. Then degrade is true, eye mode is reported on, and the
                    // color reported is "4500".
                    bool degrade = ((bVersion3 == true) && (version3 == false)) ? true : false;
                    bool isECMon = degrade ? ((nUserSetColor == DEFAULTECMVALUE) ? true : false) : isEyeModeOn;

                    // The color temperature entry depends on the caller. Version 3 callers get the
                    // eye mode slider. Other callers get 4500 while eye mode is reported on, and
                    // nUserSetColor otherwise.
                    ret = new SettingList
                    {
                        Items = new List<Setting>
                            {
                                GetSingleSetting(varOOBEValue, nOOBEValueFor3.ToString()),
                                GetSingleSetting(CTempContractConstants.Get.VarEyeModeState, isECMon.ToString()),
                                GetSingleSetting(CTempContractConstants.Get.VarMyScheduleState, isMyScheduleOn ? "True" : "False"),
                                GetSingleSetting(CTempContractConstants.Get.VarInSchedule, bInSchedule ? "True" : "False"),
                                GetSingleSetting(CTempContractConstants.Get.VarSunsetTime, strSunset),
                                GetSingleSetting(CTempContractConstants.Get.VarSunriseTime, strSunrise),
                                GetSingleSetting(CTempContractConstants.Get.VarColorTemperature, version3 ? nUserSetECMColor.ToString() : (isECMon? DEFAULTECMVALUE.ToString(): nUserSetColor.ToString())),
                                GetSingleSetting(varDisplayCT, nUserSetDisplayColor.ToString()),
                            }
                    };

                    Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, string.Format("GetCurrentSettings: Version 3 : {0}, degrade: {1}, EyeMode State {2}, nUserSetColor {3}, nUserSetECMColor {4} mySchedule {5}, In Schedule {6}", version3, degrade, isECMon, nUserSetColor, nUserSetECMColor, isMyScheduleOn, bInSchedule));
                    return ret;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Error, "GetCurrentSettings " + ex.Message);
            }

            // Reached only after an exception, because the successful path returns from inside the
            // lock.
            return new SettingList();
        }


        /// <summary>
        /// Applies a request's items in list order while holding updateLock, then reports the
        /// resulting state. Each setter applies the color and saves the registry itself, so a later
        /// item sees the effect of an earlier one; a reset followed by a color value ends with that
        /// color. int.Parse runs here outside any try block, so a non-numeric color value throws to
        /// the caller.
        /// </summary>
        public SettingList SetCurrentSettings(SettingList req)
        {
            lock (updateLock)
            {
                //Version3 will send source 3.X which means it should support dual slider. 
                bool bPrevious3 = false;

                // Only the first Source item is examined, and both checks ignore case through
                // ToUpper. A request without a Source item counts as not version 3.
                int index = req.Items.FindIndex(o => o.key == "Source");
                if (index >= 0)
                {
                    string Source = req.Items[index].value;
                    if (Source.ToUpper().Contains("3.X"))
                    {
                        bPrevious3 = true;
                    }
                    if (Source.ToUpper().Contains("BG"))
                    {
                        bFromBG = true;
                    }
                }

                // Must be computed before bVersion3 is overwritten. Example: the previous request
                // had "3.X" (bVersion3 true) and this one does not, so bDegrade becomes true and
                // bVersion3 false.
                bDegrade = ((bVersion3 == true) && (bPrevious3 == false)) ? true : false;

                bVersion3 = bPrevious3;



                foreach (var item in req.Items)
                {
                    // UserSetECMStatus is recorded before SetEyeMode so that later schedule
                    // transitions know eye mode was an explicit choice.
                    if (item.key == CTempContractConstants.Get.VarEyeModeState)
                    {
                        // set eye mode 
                        bool enabled = item.value.ToLower() == "true";
                        UserSetECMStatus = enabled;
                        SetEyeMode(enabled);
                    }
                    else if (item.key == CTempContractConstants.Get.VarMyScheduleState)
                    {
                        // set mySchedule 
                        bool enabled = item.value.ToLower() == "true";
                        SetMySchedule(enabled);
                    }
                    else if (item.key == CTempContractConstants.Get.VarColorTemperature)
                    {
                        // Eye mode slider in version 3 mode. Values outside 1200..nOOBEValueFor3
                        // are ignored by SetColorTemp.
                        SetColorTemp(int.Parse(item.value));
                    }
                    else if (item.key == varDisplayCT)
                    {
                        SetColorTemp(int.Parse(item.value), false);
                    }
                    else if (item.key == CTempContractConstants.Get.VarIsReset)
                    {
                        if (item.value.ToLower() == "true")
                        {
                            Reset(false);
                        }
                    }
                    else if (item.key == varDisplayCTReset)
                    {
                        if (item.value.ToLower() == "true")
                        {
                            ResetDisplay();
                        }
                    }
                }

                // Flips FromBG between 0 and 1 so the value always changes. The write therefore
                // fires the notification on the BG key that StartRegMonitor is waiting on.
                if (bFromBG)
                {
                    bFromBG = false;
                    using (var dkbg = Registry.CurrentUser.CreateSubKey(dirtBG))
                    {
                        if (dkbg != null)
                        {
                            int fromBG = (int)dkbg.GetValue(regFromBG, 0);
                            dkbg.SetValue(regFromBG, fromBG == 0 ? 1 : 0);
                            dkbg.Close();
                        }

                    }

                }

            }

            // return current status
            try
            {
                // Built after the lock is released, from the fields as the updates left them.
                SettingList ret = new SettingList
                {
                    Items = new List<Setting>
                            {
                                GetSingleSetting(CTempContractConstants.Get.VarErrorCode, ErrorCode.ToString()),
                                GetSingleSetting(CTempContractConstants.Get.VarEyeModeState, isEyeModeOn ? "True" : "False"),
                                GetSingleSetting(CTempContractConstants.Get.VarMyScheduleState, isMyScheduleOn ? "True" : "False"),
                                GetSingleSetting(CTempContractConstants.Get.VarInSchedule, bInSchedule ? "True" : "False"),
                                GetSingleSetting(CTempContractConstants.Get.VarSunsetTime, strSunset),
                                GetSingleSetting(CTempContractConstants.Get.VarSunriseTime, strSunrise),
                                GetSingleSetting(varDisplayCT, nUserSetDisplayColor.ToString()),
                                GetSingleSetting(CTempContractConstants.Get.VarColorTemperature, bVersion3? nUserSetECMColor.ToString():(isEyeModeOn? DEFAULTECMVALUE.ToString(): nUserSetColor.ToString())), // set last to valid degraded display slider
                            }
                };


                Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, string.Format("SetCurrentSettings: EyeMode State {0}, nUserSetColor {1}, nUserSetECMColor {2}, mySchedule {3}, In Schedule {4}", isEyeModeOn, nUserSetColor, nUserSetECMColor, isMyScheduleOn, bInSchedule));

                return ret;
            }
            catch (Exception ex)
            {
                Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Error, "SetCurrentSettings " + ex.Message);
            }
            return new SettingList();
        }


        /// <summary>
        /// Wraps one key/value pair in a Setting for the lists above.
        /// </summary>
        private Setting GetSingleSetting(string key, string value)
        {
            return new Setting
            {
                key = key,
                value = value
            };
        }


        #region Registry Monitor
        /// <summary>
        /// Blocks forever, reloading settings whenever the BG key changes. It creates an unnamed
        /// auto-reset event and opens the key natively, returning at once if the open fails. It
        /// then requests asynchronous change notification. Each signal bumps signNum, starts
        /// RegChanged on a new thread with that number, and re-requests notification, because one
        /// request signals only once.
        /// </summary>
        private void StartRegMonitor()
        {
            // Auto-reset, so one successful wait consumes the signal and the next wait blocks
            // until the next change.
            var eventHandle = NativeMethods.CreateEvent(IntPtr.Zero, /* default security attributes */
                                             false, /* auto reset event */
                                             false, /* not signaled */
                                             null /* no name */);

            IntPtr key = IntPtr.Zero;
            int notifyFilter = NightLight.REG_NOTIFY_CHANGE_NAME | NightLight.REG_NOTIFY_CHANGE_ATTRIBUTES | NightLight.REG_NOTIFY_CHANGE_LAST_SET | NightLight.REG_NOTIFY_CHANGE_SECURITY;


            // HKEY_CURRENT_USER is the predefined root handle value; a nonzero status means the
            // key could not be opened, and monitoring is skipped.
            if (NativeMethods.RegOpenKeyEx(NightLight.HKEY_CURRENT_USER, dirtBG,
                                            NativeMethods.RegOption.NonVolatile, NativeMethods.RegSAM.AllAccess, ref key) != 0)
            {
                return;
            }
            try
            {
                // start monitor
                NativeMethods.RegNotifyChangeKeyValue(key, true, notifyFilter, eventHandle, true);


                while (true)
                {
                    // 0 is the return value for "object signaled"; other results just loop back
                    // into the wait.
                    if (NativeMethods.WaitForSingleObject(eventHandle, INFINITE) == 0)
                    {
                        signNum++;
                        Thread th = new Thread(RegChanged);
                        th.Start(signNum);
                        Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, "Receive Reg event");
                        // Re-armed after the reload thread starts, since the previous notification
                        // request has already fired.
                        NativeMethods.RegNotifyChangeKeyValue(key, true, notifyFilter, eventHandle, true);

                    }
                }


            }
            catch
            {

            }
        }

        /// <summary>
        /// Debounces bursts of registry changes. It sleeps 500 ms and drops out if a newer
        /// notification arrived meanwhile. Example: notifications 5 and 6 come 100 ms apart; thread
        /// 5 sees signNum 6 and returns, and only thread 6 reloads. It refreshes the eye mode,
        /// version and user-set flags and the stored color from the plugin key, without applying
        /// anything to the display, and then sets regNotify.
        /// </summary>
        private void RegChanged(object sign)
        {
            try
            {
                uint checkSign = (uint)sign;
                //if current action is old, do nothing
                System.Threading.Thread.Sleep(500);
                if (checkSign != signNum)
                {
                    return;
                }
                lock (updateLock)
                {

                    using (var dk = Registry.CurrentUser.OpenSubKey(dirt))
                    {
                        if (dk != null)
                        {
                            // -1 marks a missing value; it falls into the below-1200 branch, which
                            // removes the value.
                            int reg = (int)dk.GetValue(regTempuserSet, -1);
                            isEyeModeOn = (int)dk.GetValue(regEyeModeState, 0) == 1 ? true : false;

                            bVersion3 = ((string)dk.GetValue(regVersion3, string.Empty) == "True") ? true : false;

                            UserSetECMStatus = (int)dk.GetValue(regUserSetStatus, 0) == 1 ? true : false;


                            // In version 3 mode the stored value is the eye mode slider, and
                            // nUserSetColor follows it only while eye mode is on; otherwise it
                            // returns to 6500. Outside version 3 mode the stored value is the
                            // single color.
                            if (reg >= 1200)
                            {
                                // update color temp variable
                                if (bVersion3)
                                {
                                    nUserSetECMColor = reg;
                                    if (isEyeModeOn)
                                    {
                                        nUserSetColor = reg;
                                    }
                                    else
                                    {
                                        nUserSetColor = DEFAULTOOBE;
                                    }
                                }
                                else
                                {
                                    nUserSetColor = reg;
                                }
                            }
                            else
                            {
                                // Values below 1200 are removed so the next reader falls back to
                                // its default.
                                dk.DeleteValue(regTempuserSet, false);
                            }

                            dk.Close();
                        }
                    }

                    // event handler to sync with UI here  
                    if (regNotify != null)
                    {
                        regNotify.Set();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Error, "RegChanged " + e.Message);
            }


        }

        #endregion
        /// <summary>
        /// Restores defaults; behavior depends on mode and on uninstall. Outside version 3 mode it
        /// applies 6500 and clears every flag and slider, including the schedule. In version 3 mode
        /// without uninstall, only the eye mode slider returns to 4500; that value is applied only
        /// if eye mode is on, and display and schedule stay as they are. In version 3 mode with
        /// uninstall, it applies nOOBEValueFor3 and clears everything. Each path ends by refreshing
        /// keep-alive and saving.
        /// </summary>
        public void Reset(bool uninstall = false)
        {
            //chage color temperature 
            double currentValue = colorCalibration.GetColorTemperature(true);

            if (!bVersion3)
            {
                if (!uninstall)
                {
                    // As in the other calls to SetColorTemperature, the second argument is the
                    // current reading, falling back to the stored field when the reading is 0.
                    colorCalibration.SetColorTemperature(DEFAULTOOBE, (currentValue == 0) ? nUserSetColor : (int)currentValue);
                }
                else
                {
                    Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, string.Format("Uninstall Reset {0}, {1}", DEFAULTOOBE, nUserSetColor));
                    // On uninstall the delayed broadcast mode is passed; the normal path uses the
                    // two-argument form.
                    colorCalibration.SetColorTemperature(DEFAULTOOBE, (currentValue == 0) ? nUserSetColor : (int)currentValue, (int)ColorCalibration.BroadcastChange.delay);
                }


                ErrorCode = -1; // no error
                isEyeModeOn = false;
                UserSetECMStatus = false;
                nUserSetColor = DEFAULTOOBE;
                nUserSetECMColor = DEFAULTECMVALUE;
                nUserSetDisplayColor = nOOBEValueFor3;
                isMyScheduleOn = false; // need to reset every status
                bInSchedule = false;
            }
            else
            {
                if (!uninstall)
                {
                    if (isEyeModeOn)
                    {
                        colorCalibration.SetColorTemperature(DEFAULTECMVALUE, (currentValue == 0) ? nUserSetECMColor : (int)currentValue);
                        nUserSetColor = DEFAULTECMVALUE;
                    }

                    nUserSetECMColor = DEFAULTECMVALUE;
                }
                else
                {
                    // The fallback uses the eye mode slider or the display slider, according to
                    // which one eye mode state says is applied.
                    colorCalibration.SetColorTemperature(nOOBEValueFor3, (currentValue == 0) ? (isEyeModeOn ? nUserSetECMColor : nUserSetDisplayColor) : (int)currentValue, (int)ColorCalibration.BroadcastChange.delay);
                    nUserSetECMColor = DEFAULTECMVALUE;
                    nUserSetDisplayColor = nOOBEValueFor3;
                    isEyeModeOn = false;
                    UserSetECMStatus = false;
                    isMyScheduleOn = false;
                    bInSchedule = false;
                    nUserSetColor = DEFAULTOOBE;

                }

            }



            OptInorOut();
            UpdateReg();
        }

        /// <summary>
        /// Returns the display slider to nOOBEValueFor3. The value is applied at once only when eye
        /// mode is off; with eye mode on the screen keeps the eye mode color, and the new display
        /// value is saved for later.
        /// </summary>
        public void ResetDisplay()
        {
            if (!isEyeModeOn)
            {
                double currentValue = colorCalibration.GetColorTemperature(true);
                colorCalibration.SetColorTemperature(nOOBEValueFor3, (currentValue == 0) ? nUserSetDisplayColor : (int)currentValue);
                nUserSetColor = DEFAULTOOBE;
            }
            nUserSetDisplayColor = nOOBEValueFor3;
            UpdateReg();
        }

        /// <summary>
        /// Runs on its own thread after a display or device change. After 500 ms it makes up to 10
        /// checks, 500 ms apart. It stops as soon as a newer event changes nUpdateNum, or after
        /// re-applying the expected value once when the reading differs. Example: outside version 3
        /// mode with eye mode on, a reading of 6500 against the expected 4500 triggers
        /// SetColorTemperature(4500, 6500), and the loop ends.
        /// </summary>
        public void CheckCT(object updateNum)
        {
            System.Threading.Thread.Sleep(500);
            int nNum = 10;
            while (nNum > 0)
            {
                if ((int)updateNum != nUpdateNum)
                {
                    break;
                }
                nNum--;
                double currentValue = colorCalibration.GetColorTemperature(false);
                // Expected value: in version 3 mode, the eye mode or display slider; otherwise
                // 4500 with eye mode on, or nUserSetColor.
                int userValue = bVersion3 ? (isEyeModeOn ? nUserSetECMColor : nUserSetDisplayColor) : (isEyeModeOn ? DEFAULTECMVALUE : nUserSetColor);
                Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, string.Format("current ct: {0}, user set ct: {1}, count {2}, updateNum {3}", currentValue, userValue, nNum, updateNum));
                // The reading is truncated to int before comparison, so 4500.7 counts as 4500.
                if ((int)currentValue != userValue)
                {
                    if (currentValue == 0)
                    {
                        // A reading of 0 leaves no current value to pass, so the target is passed
                        // as both arguments.
                        colorCalibration.SetColorTemperature(userValue, userValue);
                        break;
                    }
                    else
                    {
                        colorCalibration.SetColorTemperature(userValue, (int)currentValue);
                        break;
                    }
                }

                System.Threading.Thread.Sleep(500);
            }
        }



        /// <summary>
        /// Accepts values from 1200 through nOOBEValueFor3 inclusive. With nOOBEValueFor3 = 6500,
        /// 7000 and 1100 are both ignored with a log line. isECM selects the eye mode slider (the
        /// default) or the display slider in version 3 mode. An exception stores its HResult in
        /// ErrorCode.
        /// </summary>
        private void SetColorTemp(int temp, bool isECM = true)
        {
            try
            {

                if (temp < 1200 || temp > nOOBEValueFor3)
                {
                    Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, string.Format("Receive value out of range {0}, don't do anything", temp));
                    return;
                }

                // update color temp variable 
                UpdateColorTemp(temp, isECM);

                UpdateReg();

                // if close toggle button, need check whether needs update 
                OptInorOut();
            }
            catch (Exception e)
            {
                ErrorCode = e.HResult;
                Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Error, "SetColorTemp " + e.Message);
            }
        }

        /// <summary>
        /// Applies eye mode on or off. Outside version 3 mode, on applies 4500 and off applies
        /// nUserSetColor. In version 3 mode, on applies the eye mode slider and off applies the
        /// display slider, and nUserSetColor mirrors whichever was applied. bdelay selects the
        /// delayed broadcast mode, which the schedule paths pass as true. The fallback second
        /// argument is the opposite value when the reading is 0.
        /// </summary>
        private void SetEyeMode(bool enabled, bool bdelay = false)
        {
            ErrorCode = -1;  // no error 

            try
            {
                double currentValue = colorCalibration.GetColorTemperature(true);

                if (!bVersion3)
                {
                    if (enabled)
                    {
                        isEyeModeOn = enabled;
                        colorCalibration.SetColorTemperature(DEFAULTECMVALUE, (currentValue == 0) ? nUserSetColor : (int)currentValue, bdelay ? (int)ColorCalibration.BroadcastChange.delay : (int)ColorCalibration.BroadcastChange.normal);
                    }
                    else
                    {
                        isEyeModeOn = enabled;
                        colorCalibration.SetColorTemperature(nUserSetColor, (currentValue == 0) ? DEFAULTECMVALUE : (int)currentValue, bdelay ? (int)ColorCalibration.BroadcastChange.delay : (int)ColorCalibration.BroadcastChange.normal);
                    }
                }
                else
                {
                    if (enabled)
                    {
                        isEyeModeOn = enabled;
                        colorCalibration.SetColorTemperature(nUserSetECMColor, (currentValue == 0) ? nUserSetDisplayColor : (int)currentValue, bdelay ? (int)ColorCalibration.BroadcastChange.delay : (int)ColorCalibration.BroadcastChange.normal);
                        nUserSetColor = nUserSetECMColor;
                    }
                    else
                    {
                        isEyeModeOn = enabled;
                        colorCalibration.SetColorTemperature(nUserSetDisplayColor, (currentValue == 0) ? nUserSetECMColor : (int)currentValue, bdelay ? (int)ColorCalibration.BroadcastChange.delay : (int)ColorCalibration.BroadcastChange.normal);
                        nUserSetColor = nUserSetDisplayColor;
                    }
                }


                OptInorOut();

                UpdateReg();


                Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, string.Format("SetEyeCareMode: Version 3 : {0}, EyeMode State {1}, nUserSetColor {2}, nUserSetECMColor {3} nUserSetDisplayColor {4} mySchedule {5}, In Schedule {6}", bVersion3, isEyeModeOn, nUserSetColor, nUserSetECMColor, nUserSetDisplayColor, isMyScheduleOn, bInSchedule));
            }
            catch (Exception e)
            {
                ErrorCode = e.HResult;
                Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Error, "SetEyeMode " + e.Message);
            }
        }

        /// <summary>
        /// Turning the schedule off clears bInSchedule, disposes the timer, and switches eye mode
        /// off unless the user set it explicitly. Turning it on recomputes sunrise and sunset,
        /// which may switch eye mode on and arm the timer. In degrade state, eye mode is first
        /// re-derived from nUserSetColor equal to 4500. Both paths refresh keep-alive and save.
        /// </summary>
        public void SetMySchedule(bool value)
        {
            ErrorCode = -1; // no error
            isMyScheduleOn = value;
            if (bDegrade) // switch to degrade
            {
                isEyeModeOn = (nUserSetColor == DEFAULTECMVALUE) ? true : false;
            }
            if (!value)  // off 
            {
                bInSchedule = false;

                if (mScheduleTimer != null)
                {
                    mScheduleTimer.Dispose();
                    mScheduleTimer = null;
                }

                // need reset eyemode 
                if (isEyeModeOn && !UserSetECMStatus)
                {
                    SetEyeMode(false);
                }
            }
            else // on
            {
                UpdateSunsetSunRise();
            }

            OptInorOut();

            UpdateReg();
        }

        /// <summary>
        /// Computes the next boundary from SunTimes. The out value named transit is used as the
        /// sunset time. Before today's sunrise, sunset comes from yesterday and the time is inside
        /// the schedule. After today's sunset it is also inside the schedule, and sunrise comes
        /// from tomorrow. Between sunrise and sunset it is outside the schedule. Only when the
        /// schedule is on does it switch eye mode and arm the one-shot timer for the next boundary
        /// plus 2 s. Without location permission it returns at once.
        /// </summary>
        private void UpdateSunsetSunRise()
        {
            if (!bLocationPermission)
            {
                Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, "UpdateSunsetSunRise: location permission deny!");
                return;
            }
            // wait to get latitude
            int nCount = 0;
            // Same 10-second wait as GetCurrentSettings; after it, stale or placeholder
            // coordinates may still be used.
            while (!bLocationInit)
            {
                if (nCount >= 50)
                {
                    break;
                }
                nCount++;
                System.Threading.Thread.Sleep(200);
            }


            DateTime dt = DateTime.Now;

            DateTime sunrise = DateTime.Now;
            DateTime sunset = DateTime.Now;
            DateTime transit = DateTime.Now;
            bool bUpNextSet = false;
            bool bDownNextSet = false;
            int intervalTime = 0;
            try
            {
                SunTimes.Instance.CalculateSunRiseSetTimes(SunTimes.Instance.mLatitude, SunTimes.Instance.mLongitude, dt, out sunrise, out transit, out bUpNextSet, out bDownNextSet);
                // Example: now 05:00 and today's sunrise 06:40, so dt is before sunrise. The times
                // shown are yesterday's sunset and today's sunrise, and the period is inside the
                // schedule.
                if (DateTime.Compare(dt, sunrise) < 0)
                {

                    dtSunrise = sunrise;
                    strSunrise = sunrise.ToString("t");
                    SunTimes.Instance.CalculateSunRiseSetTimes(SunTimes.Instance.mLatitude, SunTimes.Instance.mLongitude, dt.AddDays(-1), out sunrise, out transit, out bUpNextSet, out bDownNextSet);
                    dtSunset = transit;
                    strSunset = transit.ToString("t");

                    if (isMyScheduleOn)
                    {
                        bInSchedule = true;
                        if (!isEyeModeOn)
                        {
                            SetEyeMode(true, true);
                        }


                        // The extra 2000 ms makes dt land past the boundary when the timer fires,
                        // so the recomputation picks the next case instead of the same one.
                        // Example: 05:00 against 06:40 gives 6,000,000 + 2000 = 6,002,000 ms.
                        intervalTime = (int)(dtSunrise - dt).TotalMilliseconds + 2000;
                        if (mScheduleTimer == null)
                        {
                            // Period -1 makes the timer fire once. Each firing recomputes and
                            // re-arms it through ScheduleTimerCallback.
                            mScheduleTimer = new System.Threading.Timer(ScheduleTimerCallback, "", intervalTime, -1);
                        }
                        else
                        {
                            mScheduleTimer.Change(intervalTime, -1);
                        }
                    }

                }
                else
                {
                    dtSunset = transit;
                    strSunset = transit.ToString("t");
                    SunTimes.Instance.CalculateSunRiseSetTimes(SunTimes.Instance.mLatitude, SunTimes.Instance.mLongitude, dt.AddDays(1), out sunrise, out transit, out bUpNextSet, out bDownNextSet);
                    dtSunrise = sunrise;
                    strSunrise = sunrise.ToString("t");

                    // Reached after today's sunrise. Before today's sunset the time is daytime;
                    // after it the time is evening, inside the schedule.
                    if (DateTime.Compare(dt, dtSunset) < 0)
                    {
                        if (isMyScheduleOn)
                        {
                            bInSchedule = false;
                            // set eyemode off 
                            if (isEyeModeOn && !UserSetECMStatus)
                            {
                                SetEyeMode(false, true);
                            }

                            intervalTime = (int)(dtSunset - dt).TotalMilliseconds + 2000;
                            if (mScheduleTimer == null)
                            {
                                mScheduleTimer = new System.Threading.Timer(ScheduleTimerCallback, "", intervalTime, -1);
                            }
                            else
                            {
                                mScheduleTimer.Change(intervalTime, -1);
                            }
                        }

                    }
                    else
                    {
                        if (isMyScheduleOn)
                        {
                            bInSchedule = true;
                            if (!isEyeModeOn)
                            {
                                SetEyeMode(true, true);
                            }

                            // Example: now 22:00 and tomorrow's sunrise 06:40 gives 8 h 40 min =
                            // 31,200,000 ms + 2000 = 31,202,000 ms, well within int range.
                            intervalTime = (int)(dtSunrise - dt).TotalMilliseconds + 2000;
                            if (mScheduleTimer == null)
                            {
                                mScheduleTimer = new System.Threading.Timer(ScheduleTimerCallback, "", intervalTime, -1);
                            }
                            else
                            {
                                mScheduleTimer.Change(intervalTime, -1);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Error, "UpdateSunsetSunRise:" + e.Message);
            }
            Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, string.Format("UpdateSunsetSunRise: sunrise:{0}, sunset:{1},isEyeModeOn:{2}, IsSchedule:{3}, isInschedule:{4}, intervalTime: {5}", strSunrise, strSunset, isEyeModeOn, isMyScheduleOn, bInSchedule, intervalTime));
        }



        /// <summary>
        /// Runs on a thread-pool thread when the schedule timer fires. It recomputes under the
        /// lock, which also re-arms the timer, then notifies the waiter while the schedule is on.
        /// </summary>
        private void ScheduleTimerCallback(System.Object state)
        {
            lock (updateLock)
            {
                UpdateSunsetSunRise();
                // event handler to sync with UI here  
                if (isMyScheduleOn && (regNotify != null))
                {
                    regNotify.Set();
                }
            }
        }

        /// <summary>
        /// Starts a fresh CheckCT for this change. The counter goes back to 0 at int.MaxValue
        /// before the increment, so ++ never overflows. Example: int.MaxValue becomes 0, and the
        /// thread receives 1. Earlier checkers then stop at their next loop.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            if (nUpdateNum >= int.MaxValue)
            {
                nUpdateNum = 0;
            }
            Thread thr = new Thread(CheckCT);
            thr.Start(++nUpdateNum);
            Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, string.Format("Receive Display Change Event: {0}", nUpdateNum));
        }

        /// <summary>
        /// Moves the work to a new thread so the SystemEvents handler returns immediately.
        /// </summary>
        private void SystemEvents_TimeChanged(object sender, EventArgs e)
        {
            Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, "Receive Time Change Event c#");

            new Thread(() =>
            {
                TimeChangedEvent();
            }).Start();
        }

        /// <summary>
        /// Native device-change callback; it uses the same generation scheme as the display
        /// settings handler.
        /// </summary>
        private void DeviceChangedEvent()
        {
            if (nUpdateNum >= int.MaxValue)
            {
                nUpdateNum = 0;
            }
            Thread thr = new Thread(CheckCT);
            thr.Start(++nUpdateNum);
            Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, string.Format("Receive Device Change Event: {0}", nUpdateNum));
        }

        /// <summary>
        /// Set while a time-change recomputation holds the lock. The check happens before the lock
        /// is taken, so events that arrive during that work, or during the 500 ms sleep that
        /// follows, return without doing anything.
        /// </summary>
        private bool timechangeSign = false;
        private void TimeChangedEvent()
        {
            if (timechangeSign)
            {
                Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, "another task is running, don't do anything");
                return;
            }
            try
            {
                lock (updateLock)
                {
                    timechangeSign = true;
                    UpdateSunsetSunRise();

                    // event handler to sync with UI here  
                    if (isMyScheduleOn && (regNotify != null))
                    {
                        regNotify.Set();
                    }

                    // Keeps the flag set a little longer, so further time-change events arriving
                    // right after the recomputation are dropped.
                    System.Threading.Thread.Sleep(500);

                    timechangeSign = false;

                }

            }
            catch (Exception e)
            {
                // The normal reset line is skipped when an exception escapes the lock block, so
                // the flag is cleared here to let later events run.
                timechangeSign = false;
                Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Error, e.Message);
            }


        }

        /// <summary>
        /// Builds six bytes from a fixed starting array. Two adjustments are applied: one from the
        /// local zone's base UTC offset and daylight saving state, and one from the seconds elapsed
        /// since a fixed base date divided by 26.85. The elapsed count is split into four base-128
        /// digits o1..o4. Each is added to the next byte, and when a byte sum reaches 256, 128 is
        /// subtracted and 1 is carried into the following digit.
        /// </summary>
        private byte[] CaculateCurrentValue()
        {
            const float calibration = 26.85f;
            DateTime baseDate = System.DateTime.ParseExact("2018/01/12 11:00:00", "yyyy/MM/dd hh:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

            TimeZoneInfo localZone = TimeZoneInfo.Local;
            int b = DateTime.Now.IsDaylightSavingTime() ? 1 : 0;

            byte[] currentValues = { 151, 234, 226, 233, 1, 0 };

            // TimeSpan.Hours drops the minutes of the offset, so a +5:30 zone contributes 5.
            // Example: a +8:00 zone without daylight saving gives temp 0, offset 0, and the first
            // byte stays 151.
            int temp = 8 - localZone.BaseUtcOffset.Hours - b;
            // The float result is truncated toward zero by the int cast.
            int offset = (int)(temp * 3600 / calibration - temp * 128);
            // The first byte is kept within 128..255: overflow subtracts 128 and adds 1 to temp,
            // underflow adds 128 and subtracts 1.
            if (currentValues[0] + offset >= 256)
            {
                currentValues[0] = (byte)(currentValues[0] + offset - 128);
                temp++;
            }
            else if (currentValues[0] + offset < 128)
            {
                currentValues[0] = (byte)(currentValues[0] + offset + 128);
                temp--;
            }
            else
            {
                currentValues[0] = (byte)(currentValues[0] + offset);
            }
            // A negative temp wraps when cast to byte, so adding it subtracts modulo 256. Example:
            // temp -1 adds 255, which lowers the byte by 1.
            currentValues[1] += (byte)temp;


            TimeSpan c = DateTime.Now - baseDate;
            int o = (int)(c.TotalSeconds / calibration);
            int o1 = o % 128;
            int o2 = (o / 128) % 128;
            int o3 = (o / 128 / 128) % 128;
            int o4 = (o / 128 / 128 / 128) % 128;


            // Example of the carry: a byte of 200 plus o1 = 100 gives 300, which is at least 256,
            // so the byte becomes 172 and o2 grows by 1.
            if (currentValues[0] + o1 >= 256)
            {
                currentValues[0] = (byte)(currentValues[0] + o1 - 128);
                o2 += 1;
            }
            else
            {
                currentValues[0] = (byte)(currentValues[0] + o1);
            }

            if (currentValues[1] + o2 >= 256)
            {
                currentValues[1] = (byte)(currentValues[1] + o2 - 128);
                o3 += 1;
            }
            else
            {
                currentValues[1] = (byte)(currentValues[1] + o2);
            }

            if (currentValues[2] + o3 >= 256)
            {
                currentValues[2] = (byte)(currentValues[2] + o3 - 128);
                o4 += 1;
            }
            else
            {
                currentValues[2] = (byte)(currentValues[2] + o3);
            }

            // The last digit has no carry check; the byte cast wraps any sum above 255.
            currentValues[3] = (byte)(currentValues[3] + o4);

            return currentValues;
        }

        /// <summary>
        /// Overwrites the binary Data value under the cloud store key. The bytes are a fixed
        /// header, the current time as an 8-byte file time, fixed bytes, two more bytes only when
        /// enabled is true, more fixed bytes, and the six bytes from CaculateCurrentValue. If the
        /// key is missing, nothing is written. Within this class it is called only from
        /// GetRegSettings on first run, with false.
        /// </summary>
        private void SetImmediateButton(bool enabled)
        {
            try
            {
                using (var dk = Registry.CurrentUser.OpenSubKey(dirt1, true))
                {
                    if (dk != null)
                    {
                        List<byte> bytesData = new List<byte>();

                        byte[] header = { 0x02, 0x00, 0x00, 0x00 };
                        bytesData.AddRange(header);

                        // ToFileTime converts local time to UTC file time; BitConverter gives the
                        // bytes in machine byte order.
                        byte[] datetime = BitConverter.GetBytes(DateTime.Now.ToFileTime());
                        bytesData.AddRange(datetime);


                        byte[] data = { 0x00, 0x00, 0x00, 0x00, 0x43, 0x42, 0x01, 0x00 };
                        bytesData.AddRange(data);

                        if (enabled)
                        {
                            byte[] data2 = { 0x10, 0x00 };
                            bytesData.AddRange(data2);

                        }


                        byte[] data1 = { 0xd0, 0x0a, 0x02, 0xc6, 0x14, 0x80, 0x80, 0x80, 0x80 };
                        bytesData.AddRange(data1);


                        byte[] data3 = CaculateCurrentValue();
                        bytesData.AddRange(data3);


                        byte[] data4 = bytesData.ToArray();
                        dk.SetValue("Data", data4);


                        dk.Close();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Error, "SetImmediateButton:" + e.Message);
            }
        }

        /// <summary>
        /// Applies a new slider value. Outside version 3 mode, it applies temp as the single value,
        /// turns eye mode and its user flag off, and copies temp into the display slider. In
        /// version 3 mode, it updates only the selected slider and applies it at once, even when
        /// the other slider is the one eye mode state would show. In every mode nUserSetColor ends
        /// as temp.
        /// </summary>
        private void UpdateColorTemp(int temp, bool isECM)
        {
            try
            {
                double actualValue = colorCalibration.GetColorTemperature(true);

                if (!bVersion3)
                {
                    Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, string.Format("Update ColorTemp: {0}, {1},{2}", temp, nUserSetColor, actualValue));
                    colorCalibration.SetColorTemperature(temp, (actualValue == 0) ? nUserSetColor : (int)actualValue);
                    isEyeModeOn = false;
                    UserSetECMStatus = false;
                    nUserSetDisplayColor = temp;

                }
                else
                {
                    if (isECM)
                    {
                        colorCalibration.SetColorTemperature(temp, (actualValue == 0) ? nUserSetECMColor : (int)actualValue);
                        nUserSetECMColor = temp;
                    }
                    else
                    {
                        if (!isECM)
                        {
                            colorCalibration.SetColorTemperature(temp, (actualValue == 0) ? nUserSetDisplayColor : (int)actualValue);
                            nUserSetDisplayColor = temp;

                        }

                    }


                }

                nUserSetColor = temp;

            }
            catch (Exception e)
            {
                Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Error, string.Format("UpdateColorTemp exception:{0}", e.Message));
            }

        }

        /// <summary>
        /// Saves the current flags and slider values under the plugin key, creating the key if
        /// needed. Temp_UserSet is written with the same mode rule that GetRegSettings and
        /// RegChanged use to read it back. ErrorCode becomes 0 only after every value is written.
        /// </summary>
        private void UpdateReg()
        {


            try
            {
                using (var dk = Registry.CurrentUser.CreateSubKey(dirt))
                {
                    if (dk != null)
                    {
                        dk.SetValue(regEyeModeState, isEyeModeOn ? 1 : 0);
                        dk.SetValue(regTempuserSet, bVersion3 ? nUserSetECMColor : nUserSetColor);
                        dk.SetValue(regTempDisplay, nUserSetDisplayColor);
                        dk.SetValue(regMyScheduleState, isMyScheduleOn ? 1 : 0);
                        dk.SetValue(regUserSetStatus, UserSetECMStatus ? 1 : 0);
                        dk.SetValue(regVersion3, bVersion3.ToString());

                        dk.Close();
                        ErrorCode = 0;  //succeed
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Error, "UpdateReg exception", e);

            }



        }

        /// <summary>
        /// Loads the saved state when the plugin key exists, rounding stored colors down to
        /// multiples of 100 and deleting values below 1200. On the first run it also writes the
        /// cloud store value once. It then re-applies the expected color on a separate thread if it
        /// differs from the reading. When the key is missing, it only sets nOOBEValueFor3 from the
        /// current reading (at least 6500) and saves that value with FirstRun "False".
        /// </summary>
        private void GetRegSettings()
        {
            using (var dk = Registry.CurrentUser.OpenSubKey(dirt, true))
            {
                if (dk != null)
                {
                    double currentCT = colorCalibration.GetColorTemperature(true);

                    // update other variable 
                    isMyScheduleOn = (int)dk.GetValue(regMyScheduleState, 0) == 1 ? true : false;
                    UserSetECMStatus = (int)dk.GetValue(regUserSetStatus, 0) == 1 ? true : false;
                    int oobeValue = (int)dk.GetValue(regOOBEValue, -1);
                    int MinOOBEValue = DEFAULTOOBE;

                    // oobe value can't smaller than current ct value
                    if (oobeValue == -1)
                    {
                        // A missing OOBE value becomes the larger of the current reading and 6500,
                        // and is stored so later runs keep it.
                        oobeValue = (int)currentCT > MinOOBEValue ? (int)currentCT : MinOOBEValue;
                        dk.SetValue(regOOBEValue, oobeValue);
                    }


                    // Integer division rounds down: 6504 becomes 6500 and 7349 becomes 7300, and
                    // anything below 6500 is then raised to 6500.
                    oobeValue = (oobeValue / 100) * 100;
                    nOOBEValueFor3 = oobeValue > MinOOBEValue ? oobeValue : MinOOBEValue;
                    nUserSetDisplayColor = nOOBEValueFor3;

                    // color value default is OOBE value
                    int ctReg = (int)dk.GetValue(regTempuserSet, -1);

                    // color 4500 display slider value, eyemode value always bind together
                    int eyemodeReg = (int)dk.GetValue(regTempDisplay, -1);

                    // seems repetitious
                    isEyeModeOn = (int)dk.GetValue(regEyeModeState, 0) == 1 ? true : false;

                    bVersion3 = ((string)dk.GetValue(regVersion3, string.Empty) == "True") ? true : false;


                    // Outside version 3 mode, the display slider follows the stored single color,
                    // except when eye mode is on by explicit user choice.
                    if (ctReg >= 1200)
                    {
                        // update color temp variable 
                        ctReg = (ctReg / 100) * 100;
                        if (bVersion3)
                        {
                            nUserSetECMColor = ctReg;
                            if (isEyeModeOn)
                            {
                                nUserSetColor = ctReg;
                            }
                        }
                        else
                        {
                            if (!isEyeModeOn || (isEyeModeOn && !UserSetECMStatus))
                            {
                                nUserSetDisplayColor = ctReg;
                            }

                            nUserSetColor = ctReg;
                        }
                    }
                    else
                    {
                        dk.DeleteValue(regTempuserSet, false);
                    }

                    // The separate display value is honored only in version 3 mode, where
                    // nUserSetColor follows it while eye mode is off.
                    if (eyemodeReg >= 1200)
                    {
                        eyemodeReg = (eyemodeReg / 100) * 100;
                        if (bVersion3)
                        {
                            nUserSetDisplayColor = eyemodeReg;
                            if (!isEyeModeOn)
                            {
                                nUserSetColor = eyemodeReg;
                            }
                        }

                    }
                    else
                    {
                        dk.DeleteValue(regTempDisplay, false);
                    }

                    // A missing value defaults to the field's current string "True", so the
                    // first-run branch runs once and then stores "False".
                    bFirstRun = ((string)dk.GetValue(regFirstRun, bFirstRun.ToString()) == "True") ? true : false;

                    // set slider off only first run
                    if (bFirstRun)
                    {
                        bFirstRun = false;
                        dk.SetValue(regFirstRun, bFirstRun.ToString());

                        SetImmediateButton(false);
                    }

                    dk.Close();
                    // Same expected-value rule as CheckCT: the slider for the current eye mode
                    // state in version 3 mode, otherwise 4500 or nUserSetColor.
                    int uCT = bVersion3 ? (isEyeModeOn ? nUserSetECMColor : nUserSetDisplayColor) : (isEyeModeOn ? DEFAULTECMVALUE : nUserSetColor);
                    if (uCT != (int)currentCT)
                    {
                        // Applied on a separate thread with the delayed broadcast mode, so Init
                        // does not wait for the change.
                        new Thread(() =>
                        {
                            colorCalibration.SetColorTemperature(uCT, (currentCT == 0) ? uCT : (int)currentCT, (int)ColorCalibration.BroadcastChange.delay);
                        }).Start();
                    }
                    Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, string.Format("current ct: {0}, user set ct: {1}", currentCT, uCT));

                }
                else
                {
                    // first time running 

                    bFirstRun = false;

                    double currentCT = colorCalibration.GetColorTemperature(true);
                    int MinOOBEValue = DEFAULTOOBE;
                    nOOBEValueFor3 = ((int)currentCT > MinOOBEValue) ? (int)currentCT : MinOOBEValue;
                    nUserSetDisplayColor = nOOBEValueFor3;


                    using (var dkt = Registry.CurrentUser.CreateSubKey(dirt))
                    {
                        if (dkt != null)
                        {
                            dkt.SetValue(regOOBEValue, nOOBEValueFor3);
                            dkt.SetValue(regFirstRun, bFirstRun.ToString());
                            dkt.Close();
                        }
                    }

                }
            }

        }

        /// <summary>
        /// Asks the plugin manager to keep the process alive while anything differs from defaults:
        /// the schedule is on, eye mode is on, nUserSetColor is below 6500, the eye mode slider is
        /// not 4500, or the display slider is below nOOBEValueFor3. Example: all defaults give
        /// KeepDead and 1 minute; a display slider of 5000 with nOOBEValueFor3 6500 gives
        /// KeepAlive.
        /// </summary>
        private void OptInorOut()
        {
            bool needKeepAlive;

            if (isMyScheduleOn || isEyeModeOn || nUserSetColor < DEFAULTOOBE || nUserSetECMColor != DEFAULTECMVALUE || nUserSetDisplayColor < nOOBEValueFor3)
            {
                needKeepAlive = true;
                KeepAliveMinute = int.MaxValue;   // never die
            }
            else
            {
                needKeepAlive = false;
                KeepAliveMinute = 1;   // 1 minute
            }

            PluginManager mPluginManager = PluginManager.GetInstance();
            // Setup runs on every call, with the class's namespace name, before the preference is
            // set.
            mPluginManager.Setup(nameof(FenvoRo));
            mPluginManager.SetEventPreference(needKeepAlive ? PluginManager.PluginEventPreference.KeepAlive : PluginManager.PluginEventPreference.KeepDead);
        }

        /// <summary>
        /// Win32 declarations used by the registry monitor, resolved from the system directory
        /// only.
        /// </summary>
        internal static class NativeMethods
        {
            /// <summary>
            /// Unicode entry point; StartRegMonitor passes null attributes and no name, so the
            /// event is private to this process.
            /// </summary>
            [DllImport("kernel32.dll", EntryPoint = "CreateEvent", CharSet = CharSet.Unicode)]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            internal static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);

            [DllImport("kernel32.dll", EntryPoint = "WaitForMultipleObjects")]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            internal static extern uint WaitForMultipleObjects(uint nCount, IntPtr[] lpHandles, bool bWaitAll, uint dwMilliseconds);

            [DllImport("kernel32.dll", EntryPoint = "WaitForSingleObject", SetLastError = true)]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            internal static extern uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);

            /// <summary>
            /// Returns a Win32 status code, which is not checked by its callers in this class.
            /// </summary>
            [DllImport("Advapi32.dll", EntryPoint = "RegNotifyChangeKeyValue")]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            internal static extern int RegNotifyChangeKeyValue(IntPtr hKey, bool watchSubtree, int notifyFilter, IntPtr hEvent, bool asynchronous);

            /// <summary>
            /// Takes the predefined root as a raw uint handle value; a return of 0 means the key
            /// was opened into phkResult.
            /// </summary>
            [DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Unicode)]
            [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
            internal static extern int RegOpenKeyEx(uint hKey, string lpSubKey, RegOption dwOptions, RegSAM samDesired, ref IntPtr phkResult);

            /// <summary>
            /// Option flags for RegOpenKeyEx; StartRegMonitor passes NonVolatile.
            /// </summary>
            [Flags]
            public enum RegOption : int
            {
                NonVolatile = 0x0,
                Volatile = 0x1,
                CreateLink = 0x2,
                BackupRestore = 0x4,
                OpenLink = 0x8
            }

            /// <summary>
            /// Access mask for RegOpenKeyEx; StartRegMonitor requests AllAccess.
            /// </summary>
            [Flags]
            public enum RegSAM : int
            {
                QueryValue = 0x0001,
                SetValue = 0x0002,
                CreateSubKey = 0x0004,
                EnumerateSubKeys = 0x0008,
                Notify = 0x0010,
                CreateLink = 0x0020,
                WOW64_32Key = 0x0200,
                WOW64_64Key = 0x0100,
                WOW64_Res = 0x0300,
                Read = 0x00020019,
                Write = 0x00020006,
                Execute = 0x00020019,
                AllAccess = 0x000f003f
            }
        }
    }
}
