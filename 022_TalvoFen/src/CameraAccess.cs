/*
 * Exposes camera privacy, background blur, quickshot and capability settings as broker handlers
 * that each take a ContractRequest and return a completed BrokerResponseTask wrapping a serialized
 * MmDictionary, CapabilityResponse, CameraResponse or SettingsBase. A lazily created singleton
 * does the setup once: it loads the keep-alive and logging settings, caches the front and rear
 * camera names and the front camera's device ID, may start the native hotkey monitor, and reads
 * the current blur profile into curData. Handlers share that cached state. The privacy handlers go
 * through CameraDS, the blur handlers through BGBlurDll and curData, and the quickshot handlers
 * through the current-user registry and CoreCommon.AliveMinute, which RespondToEventAsync hands
 * back to the host as its keep-alive time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using Evritra.Modern.ImController.ImClient.Plugin;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Utilities.Services;
using Evritra.Multimedia.Contracts.Core;
using Evritra.Multimedia.Core.CoreCamera;
using Evritra.Multimedia.Core;
using Evritra.Multimedia.CoreTypes;
using System.Configuration;
using Evritra.Multimedia.Contracts.Camera;
using Microsoft.Win32;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Multimedia.CoreTypes.GenericTypes;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Management;

namespace TalvoFen
{
    /// <summary>
    /// Holds the per-process camera state behind a single instance; every handler below reads the
    /// names, device path and curData that the private constructor fills in.
    /// </summary>
    public class CameraAccess
    {
        /// <summary>
        /// Created on the first read of Instannce and reused afterwards; the constructor's side
        /// effects (monitor thread, WMI scan, SDK read) happen only once per process.
        /// </summary>
        private static CameraAccess _instance = null;
        private static readonly object SynObject = new object();
        /// <summary>
        /// Set inside the constructor just before the monitor thread is started; the check around
        /// it only guards that one start.
        /// </summary>
        private bool isRun;
        /// <summary>
        /// Cached blur state. The code writes only data after an SDK read and then reads cap, ctrl
        /// and mode, and it changes mode or ctrl before sending data back, so it relies on data and
        /// those fields sharing storage.
        /// </summary>
        private BGBlurDll.BgData curData;

        #region singleton
        /// <summary>
        /// Lazy singleton getter; the lock is taken on every read, so two threads racing on the
        /// first access still build exactly one instance.
        /// </summary>
        public static CameraAccess Instannce
        {
            get
            {
                // Holding SynObject across both the null check and the construction keeps a second
                // caller from seeing null while the first is still inside the constructor.
                lock (SynObject)
                {
                    if (_instance == null)
                    {
                        _instance = new CameraAccess();
                    }

                    return _instance;
                }
            }
        }
        #endregion

        /// <summary>
        /// Monitor Quickshot Hotkey
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="hinstance"></param>
        /// <param name="lpszCmdLine"></param>
        /// <param name="nCmdShow"></param>
        [DllImport("EventMonitor.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern void RunCustomMonitor(IntPtr hwnd, IntPtr hinstance, string lpszCmdLine, int nCmdShow);

        #region private member
        /// <summary>
        /// Camera names from CameraDS; the string "NULL" is treated throughout as "no such camera",
        /// and the handlers compare against it before using a name.
        /// </summary>
        private string FrontCameraName = "";
        private string RearCameraName = "";
        /// <summary>
        /// PnP device ID of the front camera, found once at construction; stays an empty string
        /// when GetDeviceID finds no match or fails, and is reported as InstancePath by
        /// GetCameraCapabilities.
        /// </summary>
        private string DeviceInstancePath = "";
        #endregion

        /// <summary>
        /// Order matters here: GetConfig runs first so AliveMinute and logging are set before
        /// anything else logs, and the camera names must be known before GetDeviceID can look up
        /// the front camera.
        /// </summary>
        private CameraAccess()
        {
            GetConfig();

            FrontCameraName = CameraDS.Instance.GetFrontInternalCameraName();
            RearCameraName = CameraDS.Instance.GetRearInternalCameraName();
            // Runs a full WMI enumeration of PnP devices, so construction can take noticeably
            // longer than any single handler call.
            DeviceInstancePath = GetDeviceID(FrontCameraName);

            if (!isRun)
            {
                isRun = true;
                // The monitor starts only when CoreCommon reports a quickshot state of 0 or 1; any
                // other value, for example a negative error code, means no hotkey monitor for the
                // life of this instance.
                int isEnabled = CoreCommon.Instance.GetQuickshotState();
                if (isEnabled == 0 || isEnabled == 1)
                {
                    // The native monitor runs on its own thread so the constructor returns without
                    // waiting for it; the thread is created with default settings, which makes it
                    // a foreground thread.
                    Thread th = new Thread(() =>
                    {
                        RunCustomMonitor(IntPtr.Zero, IntPtr.Zero, String.Empty, 0);
                    });
                    th.Start();
                }
            }

            // Seeds curData from the SDK so that cap, ctrl and mode are meaningful before the
            // first blur request; on a nonzero return curData stays at its default, which leaves
            // cap at 0 and makes SetCameraBGBlur refuse changes.
            int data = 0;
            if (GetBGBlur(ref data) == 0)
            {
                curData.data = data;
            }
        }

        /// <summary>
        /// Reads two independent settings; a failure anywhere in the try block is only logged, so
        /// an error in the registry read also skips the logging-flag read after it.
        /// </summary>
        private void GetConfig()
        {
            try
            {
                //get config from registry
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Evritra\ImController\PluginData\TalvoFen\Quickshot");
                // If the Quickshot key is missing, AliveMinute keeps whatever value CoreCommon
                // already holds.
                if (rk != null)
                {
                    // A missing value reads as -1, so both "never set" (-1) and "disabled" (0)
                    // fall into the short one-minute branch; only 1 or more selects 9000 minutes.
                    // A value stored as a non-integer type makes the cast throw and lands in the
                    // catch.
                    int enable = (int)rk.GetValue("Enabled", -1);
                    if (enable < 1)
                    {
                        CoreCommon.Instance.AliveMinute = 1;
                    }
                    else
                    {
                        CoreCommon.Instance.AliveMinute = 9000;
                    }
                }

                //write log or not
                Uri uri = new Uri(Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase));
                // The config file is looked up next to the executing assembly: the directory comes
                // from CodeBase, converted to a local path through Uri.
                ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
                // FullName begins with the simple name before the first comma, so an assembly
                // named TalvoFen maps to TalvoFen.dll.config in that directory.
                fileMap.ExeConfigFilename = Path.Combine(uri.LocalPath, Assembly.GetExecutingAssembly().FullName.Split(',')[0] + ".dll.config");
                Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                if (configuration.HasFile)
                {
                    // WriteLog is compared after ToUpper, so "yes", "Yes" and "YES" all enable
                    // logging; any other value disables it, and a missing WriteLog entry throws
                    // and is caught below.
                    LogHelper.isWriteLog = (configuration.GetSection("appSettings") as AppSettingsSection).Settings["WriteLog"].Value.ToUpper() == "YES" ? true : false;
                }
            }
            catch (Exception ex)
            {
                // Logged through LogHelper, whose isWriteLog flag may not have been set yet when
                // this runs.
                LogHelper.WriteLog("Get Config exception:" + ex.Message);
            }
        }

        /// <summary>
        /// notify IM to change plugin state
        /// </summary>
        /// <param name="value"></param>
        public void OptInorOut(string value)
        {
            // Only the exact string "On" enables; "on", "ON", "Off", null or anything else is
            // treated as disable.
            int state = (value == "On") ? 1 : 0;
            PluginManager plugin = PluginManager.GetInstance();
            // The plugin manager is set up on each call before the event preference is changed.
            plugin.Setup("TalvoFen");

            // Disable path: keep-alive drops to one minute, and the plugin asks the host to
            // disable the helper app on plugin failure instead of keeping it alive.
            if (state == 0)
            {
                CoreCommon.Instance.AliveMinute = 1;
                plugin.SetEventPreference(PluginManager.PluginEventPreference.DisableHelperAppOnPluginFailure);
                LogHelper.WriteLog("OptinorOut: Disabled, KeepAliveMins = 1");
            }
            else
            {
                // Enable path mirrors the value GetConfig picks when the registry flag is 1 or
                // more, so a restart and an opt-in give the same keep-alive.
                CoreCommon.Instance.AliveMinute = 9000;
                plugin.SetEventPreference(PluginManager.PluginEventPreference.AlwaysKeepPluginAlive);
                LogHelper.WriteLog("OptinorOut: Enabled, KeepAliveMins = 9000");
            }
        }

        /// <summary>
        /// return camera privacy state for the requested location
        /// </summary>
        /// <param name="request"></param>
        /// <param name="fnIntermediate"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public Task<BrokerResponseTask> GetCameraPrivacy(ContractRequest request, Func<String, Boolean> fnIntermediate, CancellationToken cancelToken)
        {
            // Reads only the first key/value pair of the first list in the request; the response
            // carries one entry per camera reported, or no list at all when the request key is not
            // "Location".
            Logger.Log(Logger.LogSeverity.Info, "Enter Camera Privacy function:");
            MmDictionary result = new MmDictionary();
            int ret = 255;
            string response;

            try
            {
                //deserialize request parameter
                String inputKey = null;
                String inputValue = null;
                // A parameter that cannot be deserialized throws here and is handled by the outer
                // catch, which still returns an empty MmDictionary.
                MmDictionary requestdic = Serializer.Deserialize<MmDictionary>(request.Command.Parameter);
                // With an empty request both input strings stay null, String.Compare below then
                // fails to match "Location", and the result is serialized with no items.
                if (requestdic.Items.Count() > 0 && requestdic.Items[0].Item.Count() > 0)
                {
                    inputKey = requestdic.Items[0].Item[0].Key;
                    inputValue = requestdic.Items[0].Item[0].Value;
                }

                // String.Compare without options is case-sensitive, so "location" does not match
                // and yields an empty result.
                if (String.Compare(inputKey, "Location") == 0)
                {
                    // "all" reports every camera whose cached name is not "NULL", front first then
                    // rear, so a device with only a front camera returns a single entry.
                    if (String.Compare(inputValue, "all") == 0)
                    {
                        result.Items.Add(new MmDictionaryKeyValueList());
                        if (FrontCameraName != "NULL")
                        {
                            ret = CameraDS.Instance.GetCameraPrivacy(FrontCameraName);
                            // State mapping used by every privacy reply here: 0 or 1 index
                            // CoreRuntimeDefs.StateOnOff, -2 becomes "NoPermission", and any other
                            // code is sent as its number, so -1 is returned as "-1".
                            result.Items[0].Item.Add(new MmDictionaryKeyValueListItem
                            {
                                Key = CameraRuntimeDefs.LocationStr[CameraTypes.CameraLocation.Front],
                                Value = ret >= 0 && ret <= 1 ? CoreRuntimeDefs.StateOnOff[ret] : ret == -2 ? "NoPermission" : ret.ToString()
                            });
                        }
                        if (RearCameraName != "NULL")
                        {
                            ret = CameraDS.Instance.GetCameraPrivacy(RearCameraName);
                            result.Items[0].Item.Add(new MmDictionaryKeyValueListItem
                            {
                                Key = CameraRuntimeDefs.LocationStr[CameraTypes.CameraLocation.Rear],
                                Value = ret >= 0 && ret <= 1 ? CoreRuntimeDefs.StateOnOff[ret] : ret == -2 ? "NoPermission" : ret.ToString()
                            });
                        }
                    }
                    else
                    {
                        // A single named location: the request value is mapped through
                        // CameraRuntimeDefs.Location, and a value that maps to neither Front nor
                        // Rear leaves the list present but empty.
                        result.Items.Add(new MmDictionaryKeyValueList());
                        if (CameraRuntimeDefs.Location[inputValue] == CameraTypes.CameraLocation.Front)
                        {
                            ret = CameraDS.Instance.GetCameraPrivacy(FrontCameraName);
                            result.Items[0].Item.Add(new MmDictionaryKeyValueListItem
                            {
                                Key = CameraRuntimeDefs.LocationStr[CameraTypes.CameraLocation.Front],
                                Value = ret >= 0 && ret <= 1 ? CoreRuntimeDefs.StateOnOff[ret] : ret == -2 ? "NoPermission" : ret.ToString()
                            });
                        }
                        else if (CameraRuntimeDefs.Location[inputValue] == CameraTypes.CameraLocation.Rear)
                        {
                            ret = CameraDS.Instance.GetCameraPrivacy(RearCameraName);
                            result.Items[0].Item.Add(new MmDictionaryKeyValueListItem
                            {
                                Key = CameraRuntimeDefs.LocationStr[CameraTypes.CameraLocation.Rear],
                                Value = ret >= 0 && ret <= 1 ? CoreRuntimeDefs.StateOnOff[ret] : ret == -2 ? "NoPermission" : ret.ToString()
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from deserializing, the location lookup or CameraDS is logged, and
                // the result built so far is still serialized and returned.
                Logger.Log(Logger.LogSeverity.Error, string.Format("GetPrivacy: {0}", ex.Message));
            }

            // The response is always completed, so callers read success or failure from the
            // entries, not from the task.
            response = Serializer.Serialize(result);
            return Task.FromResult(CoreCommon.Instance.GenerateCompletedBrokerResponseFromContractResponse(
                                CoreCommon.Instance.GenerateContractResponse(response, "MmDictionary")));
        }

        /// <summary>
        /// set camera privacy for each requested location and return the result and new state
        /// </summary>
        /// <param name="request"></param>
        /// <param name="fnIntermediate"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public Task<BrokerResponseTask> SetCameraPrivacy(ContractRequest request, Func<String, Boolean> fnIntermediate, CancellationToken cancelToken)
        {
            // Collects two entries per recognised location (the set result and the read-back
            // state) or one "255" entry per failed or unrecognised key, in request order.
            List<MmDictionaryKeyValueListItem> settingReturn = new List<MmDictionaryKeyValueListItem>();
            MmDictionary setting = new MmDictionary();
            string response;

            try
            {
                //deserialize request parameter
                MmDictionary menu = Serializer.Deserialize<MmDictionary>(request.Command.Parameter);

                //set CameraPrivacy for each location
                if (menu.Items.Count() > 0 && menu.Items[0].Item.Count() > 0)
                {
                    // Each pair is handled independently so one bad key does not stop the rest;
                    // for example a request with Front then an unknown key yields Front,
                    // FrontStatus and a "255" entry for the unknown key.
                    for (int i = 0; i < menu.Items[0].Item.Count(); i++)
                    {
                        String key = menu.Items[0].Item[i].Key;
                        String value = menu.Items[0].Item[i].Value;

                        // The per-item try catches lookup or set failures for that key only and
                        // records "255" for it, then continues with the next pair.
                        try
                        {
                            int ret = -1;

                            // Stays "NULL" when the key maps to neither Front nor Rear, which
                            // reuses the same "no camera" sentinel as the cached names so both
                            // cases take the "255" branch.
                            string location = "NULL";
                            if (CameraRuntimeDefs.Location[key] == CameraTypes.CameraLocation.Front)
                            {
                                location = FrontCameraName;
                            }
                            else if (CameraRuntimeDefs.Location[key] == CameraTypes.CameraLocation.Rear)
                            {
                                location = RearCameraName;
                            }

                            // Also covers a recognised location whose camera is absent, because
                            // the cached name itself is then "NULL".
                            if (location != "NULL")
                            {
                                // The request value goes through CoreRuntimeDefs.State01 to become
                                // the numeric state passed to CameraDS; the raw return code of the
                                // set call is reported unchanged under the original key.
                                ret = CameraDS.Instance.SetCameraPrivacy(location, CoreRuntimeDefs.State01[value]);
                                MmDictionaryKeyValueListItem ret1 = new MmDictionaryKeyValueListItem()
                                {
                                    Key = key,
                                    Value = ret.ToString()
                                };
                                settingReturn.Add(ret1);

                                // The state is read back after the write and reported under the
                                // key plus "Status", so for key K the reply holds K with the set
                                // code and KStatus with the state mapped the same way as in
                                // GetCameraPrivacy.
                                ret = CameraDS.Instance.GetCameraPrivacy(location);
                                MmDictionaryKeyValueListItem status = new MmDictionaryKeyValueListItem()
                                {
                                    Key = key + "Status",
                                    Value = ret >= 0 && ret <= 1 ? CoreRuntimeDefs.StateOnOff[ret] : ret == -2 ? "NoPermission" : ret.ToString()
                                };
                                settingReturn.Add(status);
                            }
                            else
                            {
                                // "255" is the failure code used for keys that have no usable
                                // camera.
                                settingReturn.Add(new MmDictionaryKeyValueListItem
                                {
                                    Key = key,
                                    Value = "255"
                                });
                            }
                        }
                        catch (Exception ee)
                        {
                            LogHelper.WriteLog(ee.Message + Environment.NewLine + ee.StackTrace);
                            // A thrown exception also reports "255", so callers cannot tell an
                            // unknown key from a failed call by the value alone.
                            settingReturn.Add(new MmDictionaryKeyValueListItem
                            {
                                Key = key,
                                Value = "255"
                            });
                        }
                    }

                    // The list is only added when something was collected, so an empty request
                    // produces an MmDictionary with no items.
                    if (settingReturn.Count > 0)
                    {
                        setting.Items.Add(new MmDictionaryKeyValueList());
                        foreach (var item in settingReturn)
                        {
                            setting.Items[0].Item.Add(new MmDictionaryKeyValueListItem()
                            {
                                Key = item.Key,
                                Value = item.Value
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, string.Format("SetPrivacy: {0}", ex.Message));
            }

            // Like the other handlers, this always returns a completed response even after an
            // exception, with whatever entries were copied before it.
            response = Serializer.Serialize(setting);
            return Task.FromResult(CoreCommon.Instance.GenerateCompletedBrokerResponseFromContractResponse(
                                CoreCommon.Instance.GenerateContractResponse(response, "MmDictionary")));
        }

        #region Camera BG Blur
        /// <summary>
        /// return BG Blur setting, including capability, value, and error code
        /// </summary>
        /// <param name="request"></param>
        /// <param name="fnIntermediate"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public Task<BrokerResponseTask> GetCameraBGBlur(ContractRequest request, Func<String, Boolean> fnIntermediate, CancellationToken cancelToken)
        {
            // ret starts at 0 and is reported as ErrorCode, so the debug path and a successful SDK
            // read both report 0.
            MmDictionary result = new MmDictionary();
            int ret = 0;
            int data = 0;

            string response;

            try
            {
                //deserialize request parameter
                String key = String.Empty;
                String value = String.Empty;
                // A bad or missing parameter is only logged; key and value stay empty and the
                // method falls through to a normal SDK read.
                try
                {
                    if (!String.IsNullOrEmpty(request.Command.Parameter))
                    {
                        MmDictionary menu = Serializer.Deserialize<MmDictionary>(request.Command.Parameter);
                        if (menu.Items.Count() > 0 && menu.Items[0].Item.Count() > 0)
                        {
                            key = menu.Items[0].Item[0].Key;
                            value = menu.Items[0].Item[0].Value;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(Logger.LogSeverity.Error, string.Format("GetCameraBGBlur error, {0}", ex.Message));
                }

                // A debug key replaces cap, ctrl and mode with fixed combinations instead of
                // reading the SDK; the override stays in curData, so later calls, including the
                // cap check in SetCameraBGBlur, see it until a normal read replaces it.
                if (String.Compare(key, Evritra.Multimedia.Contracts.Camera.Constants.Get.IsDebug) == 0)
                {
                    // "0" means unsupported; "1" supported but off; "2" on in mode 0; "3" on in
                    // mode 1; "4" on in mode 2. Any other value leaves curData as it was.
                    switch (value)
                    {
                        case "0":
                            curData.cap = 0;
                            curData.ctrl = 0;
                            curData.mode = 0;
                            curData.reserved = 0;
                            break;
                        case "1":
                            curData.cap = 1;
                            curData.ctrl = 0;
                            curData.mode = 0;
                            curData.reserved = 0;
                            break;
                        case "2":
                            curData.cap = 1;
                            curData.ctrl = 1;
                            curData.mode = 0;
                            curData.reserved = 0;
                            break;
                        case "3":
                            curData.cap = 1;
                            curData.ctrl = 1;
                            curData.mode = 1;
                            curData.reserved = 0;
                            break;
                        case "4":
                            curData.cap = 1;
                            curData.ctrl = 1;
                            curData.mode = 2;
                            curData.reserved = 0;
                            break;
                    }                
                }
                else
                {
                    // On a nonzero return curData keeps its earlier values, so the reply shows the
                    // last known state together with the failing code in ErrorCode.
                    ret = GetBGBlur(ref data);
                    if (ret == 0)
                    {
                        curData.data = data;
                    }
                }                

                // Reply order is fixed: supported flag, enabled flag, mode, then ErrorCode, each
                // value sent as its decimal string.
                result.Items.Add(new MmDictionaryKeyValueList());
                result.Items[0].Item.Add(new MmDictionaryKeyValueListItem
                {
                    Key = Evritra.Multimedia.Contracts.Camera.Constants.Get.CameraBGBlurSupported,
                    Value = curData.cap.ToString()
                });
                result.Items[0].Item.Add(new MmDictionaryKeyValueListItem
                {
                    Key = Evritra.Multimedia.Contracts.Camera.Constants.Get.CameraBGBlurEnabled,
                    Value = curData.ctrl.ToString()
                });
                result.Items[0].Item.Add(new MmDictionaryKeyValueListItem
                {
                    Key = Evritra.Multimedia.Contracts.Camera.Constants.Get.CameraBGBlurMode,
                    Value = curData.mode.ToString()
                });
                result.Items[0].Item.Add(new MmDictionaryKeyValueListItem
                {
                    Key = Evritra.Multimedia.Contracts.Camera.Constants.Get.ErrorCode,
                    Value = ret.ToString()
                });
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, e.Message);
                // Adds a "255" ErrorCode to the first list created above.
                result.Items[0].Item.Add(new MmDictionaryKeyValueListItem
                {
                    Key = Evritra.Multimedia.Contracts.Camera.Constants.Get.ErrorCode,
                    Value = "255"
                });
            }

            response = Serializer.Serialize(result);
            return Task.FromResult(CoreCommon.Instance.GenerateCompletedBrokerResponseFromContractResponse(
                                CoreCommon.Instance.GenerateContractResponse(response, "MmDictionary")));
        }

        /// <summary>
        /// Turn On/off BG Blur via ContentManager
        /// </summary>
        /// <param name="request"></param>
        /// <param name="fnIntermediate"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public Task<BrokerResponseTask> SetCameraBGBlur(ContractRequest request, Func<String, Boolean> fnIntermediate, CancellationToken cancelToken)
        {
            // The list is created up front so the ErrorCode entry can always be appended, even
            // when blur is unsupported.
            MmDictionary result = new MmDictionary();
            result.Items.Add(new MmDictionaryKeyValueList());

            // Stays -1 when no SDK call is made, which is the ErrorCode returned when cap is 0 or
            // when no recognised key is in the request.
            int ret = -1;

            string response;

            try
            {
                // cap comes from the constructor's SDK read, the last GetCameraBGBlur, or a debug
                // override; with cap 0 nothing is parsed or sent.
                if (curData.cap == 0)
                {
                    Logger.Log(Logger.LogSeverity.Info, "SetCameraBGBlur: Do not support BGBlur!!");
                }
                else
                {
                    //deserialize request parameter
                    MmDictionary menu = Serializer.Deserialize<MmDictionary>(request.Command.Parameter);
                    if (menu.Items.Count() > 0 && menu.Items[0].Item.Count() > 0)
                    {
                        try
                        {

                            // Changes are made on a copy and copied into curData field by field
                            // only after the SDK accepts them, so a rejected write leaves the
                            // cached state untouched.
                            BGBlurDll.BgData newData = curData;

                            for (int i = 0; i < menu.Items[0].Item.Count(); i++)
                            {
                                String key = menu.Items[0].Item[i].Key;
                                String value = menu.Items[0].Item[i].Value;
                                if (String.Compare(key, Evritra.Multimedia.Contracts.Camera.Constants.Get.CameraBGBlurEnabled) == 0)
                                {
                                    // Enable is only recorded here; it is sent after the loop, and
                                    // only if it differs from the cached value.
                                    newData.ctrl = UInt32.Parse(value);
                                }
                                if (String.Compare(key, Evritra.Multimedia.Contracts.Camera.Constants.Get.CameraBGBlurMode) == 0)
                                {
                                    // UInt32.Parse throws on non-numeric or negative text, which
                                    // stops the loop through the inner catch; earlier successful
                                    // writes stay committed.
                                    newData.mode = UInt32.Parse(value);
                                    // The whole packed profile is sent, so it also carries any
                                    // enable value parsed earlier in the same request. Example:
                                    // cached ctrl 0, mode 0; request Enabled=1 then Mode=2 sends
                                    // ctrl 1, mode 2 as the profile, then sends the enable write
                                    // below.
                                    ret = SetBGBlur((int)BgDataKey.BlurProfile, newData.data);
                                    if (ret == 0)
                                    {
                                        curData.mode = newData.mode;
                                    }
                                }
                            }

                            // Only the last SDK call's code survives in ret, so if the profile
                            // write succeeds and this enable write fails, the reply shows the
                            // failure while curData.mode has already been updated.
                            if (newData.ctrl != curData.ctrl)
                            {
                                ret = SetBGBlur((int)BgDataKey.BlurEnable, newData.data);
                                if (ret == 0)
                                {
                                    curData.ctrl = newData.ctrl;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Log(Logger.LogSeverity.Error, string.Format("SetBGBlur1:{0}", ex.Message));
                        }
                    }
                }

                // The reply holds a single ErrorCode entry with ret as left by the last SDK call,
                // or -1 when none was made.
                result.Items[0].Item.Add(new MmDictionaryKeyValueListItem
                {
                    Key = Evritra.Multimedia.Contracts.Camera.Constants.Get.ErrorCode,
                    Value = ret.ToString()
                });
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, string.Format("SetBGBlur2: {0}", ex.Message));
            }

            response = Serializer.Serialize(result);
            return Task.FromResult(CoreCommon.Instance.GenerateCompletedBrokerResponseFromContractResponse(
                                CoreCommon.Instance.GenerateContractResponse(response, "MmDictionary")));
        }
        #endregion

        /// <summary>
        /// get quickshot enable status from registry
        /// </summary>
        /// <param name="request"></param>
        /// <param name="fnIntermediate"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public Task<BrokerResponseTask> GetCameraQuickshot(ContractRequest request, Func<String, Boolean> fnIntermediate, CancellationToken cancelToken)
        {
            // Both values default to -1, which is reported as "-1" when the key or value is
            // missing.
            MmDictionary result = new MmDictionary();
            int quickshot = -1;
            int photoMode = -1;

            try
            {
                // Each key is opened and disposed on its own, so a missing Quickshot key does not
                // stop the Photomode read.
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Evritra\ImController\PluginData\TalvoFen\Quickshot"))
                {
                    if (rk != null)
                    {
                        quickshot = (int)rk.GetValue("Enabled", -1);
                    }
                }
                // The registry value must be stored as an integer; otherwise the cast throws, the
                // empty catch swallows it, and the value stays -1.
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Evritra\IMController\PluginData\TalvoFen\Photomode"))
                {
                    if (rk != null)
                    {
                        photoMode = (int)rk.GetValue("Enabled", -1);
                    }
                }
            }
            catch { }

            result.Items.Add(new MmDictionaryKeyValueList());
            // Same mapping as the privacy replies but without the -2 case: 0 or 1 become the
            // StateOnOff text, and any other number is sent as is.
            result.Items[0].Item.Add(new MmDictionaryKeyValueListItem
            {
                Key = "Quickshot",
                Value = quickshot >= 0 && quickshot <= 1 ? CoreRuntimeDefs.StateOnOff[quickshot] : quickshot.ToString()
            });
            result.Items[0].Item.Add(new MmDictionaryKeyValueListItem
            {
                Key = "Photomode",
                Value = photoMode >= 0 && photoMode <= 1 ? CoreRuntimeDefs.StateOnOff[photoMode] : photoMode.ToString()
            });

            string response = Serializer.Serialize(result);
            return Task.FromResult(CoreCommon.Instance.GenerateCompletedBrokerResponseFromContractResponse(
                                CoreCommon.Instance.GenerateContractResponse(response, "MmDictionary")));
        }

        /// <summary>
        /// enable or disable quickshot function
        /// </summary>
        /// <param name="request"></param>
        /// <param name="fnIntermediate"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public Task<BrokerResponseTask> SetCameraQuickshot(ContractRequest request, Func<String, Boolean> fnIntermediate, CancellationToken cancelToken)
        {
            // Keys are matched case-insensitively and each recognised key that was written is
            // echoed with the value exactly as received.
            MmDictionary result = new MmDictionary();
            string response;

            try
            {
                //deserialize request parameter
                MmDictionary menu = Serializer.Deserialize<MmDictionary>(request.Command.Parameter);
                result.Items.Add(new MmDictionaryKeyValueList());
                // Any failure, including a value State01 does not know, ends processing silently;
                // pairs written before it stay written and are in the reply.
                if (menu.Items.Count() > 0 && menu.Items[0].Item.Count() > 0)
                {
                    for (int i = 0; i < menu.Items[0].Item.Count(); i++)
                    {
                        string key = menu.Items[0].Item[i].Key;
                        string value = menu.Items[0].Item[i].Value;
                        // Comparing lower-cased forms makes "quickshot", "QuickShot" and
                        // "Quickshot" equivalent.
                        if (key.ToLower() == "Quickshot".ToLower())
                        {
                            // Opened writable; if the key does not exist nothing is written and no
                            // entry is added for it.
                            RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Evritra\IMController\PluginData\TalvoFen\Quickshot", true);
                            if (rk != null)
                            {
                                // The stored value is the numeric form from State01, while the
                                // reply echoes the original text.
                                rk.SetValue("Enabled", CoreRuntimeDefs.State01[value]);
                                result.Items[0].Item.Add(new MmDictionaryKeyValueListItem
                                {
                                    Key = "Quickshot",
                                    Value = value
                                });
                                // Keeps the plugin keep-alive in step with the new setting, but
                                // OptInorOut enables only on the exact text "On", so a value the
                                // registry write accepted in another casing still takes the
                                // disable path here.
                                OptInorOut(value);
                            }
                        }
                        else if (key.ToLower() == "Photomode".ToLower())
                        {
                            RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Evritra\IMController\PluginData\TalvoFen\Photomode", true);
                            if (rk != null)
                            {
                                rk.SetValue("Enabled", CoreRuntimeDefs.State01[value]);
                                result.Items[0].Item.Add(new MmDictionaryKeyValueListItem
                                {
                                    Key = "Photomode",
                                    Value = value
                                });
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            // An empty or unreadable request still produces a serialized MmDictionary, with one
            // empty list if deserialization succeeded.
            response = Serializer.Serialize(result);
            return Task.FromResult(CoreCommon.Instance.GenerateCompletedBrokerResponseFromContractResponse(
                                CoreCommon.Instance.GenerateContractResponse(response, "MmDictionary")));
        }

        /// <summary>
        /// return capability
        /// </summary>
        /// <param name="request"></param>
        /// <param name="fnIntermediate"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public Task<BrokerResponseTask> GetCameraCapabilities(ContractRequest request, Func<String, Boolean> fnIntermediate, CancellationToken cancelToken)
        {
            Logger.Log(Logger.LogSeverity.Info, "Enter Capability function:");
            string response = string.Empty;
            // When the BIOS version matches any of the prefixes checked below, several
            // capabilities are forced to "false".
            bool isIdeaSE = false;
            string[] targetsystem = { "DFCN", "3TCN", "3SCN" };
            try
            {
                // Failure to read the BIOS key leaves the flag false and is swallowed, so
                // capabilities then depend only on the detected cameras.
                RegistryKey systemInformation = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\BIOS");
                if (systemInformation != null)
                {
                    object newVersion = systemInformation.GetValue(@"BIOSVersion");
                    string version = (newVersion == null) ? "" : newVersion.ToString();
                    LogHelper.WriteLog("********************" + version);
                    // The regex is anchored and only needs its first three characters, so it
                    // matches exactly the versions that start with "N1L".
                    if (version.StartsWith("N1OET") || Regex.IsMatch(version, @"^N1L.*"))
                    {
                        isIdeaSE = true;
                    }
                    else if (!string.IsNullOrEmpty(targetsystem.ToList().Find(o=>version.StartsWith(o))))
                    {
                        // Find returns the first listed prefix the version starts with, or null,
                        // so IsNullOrEmpty turns "no prefix matched" into false.
                        isIdeaSE = true;
                    }
                }
            }
            catch { }

            //serialize result
            CapabilityResponse capresp = new CapabilityResponse();
            try
            {
                // Capabilities are added in a fixed order; if one step throws, the reply holds
                // only those added before it.
                capresp.CapabilityList.Add(new CapabilityList());
                // The non-short-circuit | gives the same result as ||; a camera reports "true"
                // only when present and the BIOS check did not match.
                capresp.CapabilityList[0].Capability.Add(new Capability
                {
                    Key = "FrontCamera",
                    Value = ((FrontCameraName == "NULL") | isIdeaSE) ? "false" : "true"
                });
                capresp.CapabilityList[0].Capability.Add(new Capability
                {
                    Key = "RearCamera",
                    Value = ((RearCameraName == "NULL") | isIdeaSE) ? "false" : "true"
                });

                // Privacy support is judged from a live read of the front camera only: 0 or 1
                // means supported, -2 gives "NoPermission" even when the BIOS check matched, and
                // anything else gives "false".
                int Privacy = CameraDS.Instance.GetCameraPrivacy(FrontCameraName);
                capresp.CapabilityList[0].Capability.Add(new Capability
                {
                    Key = "CameraPrivacy",
                    Value = ((Privacy == 0 || Privacy == 1) && !isIdeaSE) ? "true" : Privacy == -2 ? "NoPermission" : "false"
                });

                // Quickshot support needs both a quickshot state of 0 or 1 and a hardware
                // notification value above -1 in the local-machine registry.
                int qsState = CoreCommon.Instance.GetQuickshotState();
                int hwState = RegistryAccess.GetInt(RegistryHive.LocalMachine, RegistryView.Default, @"SYSTEM\CurrentControlSet\services\IBMPMSVC\Parameters2\Type20\Notification", "Type22");
                string qsFlag = ((qsState == 0 || qsState == 1) && (hwState > -1)) ? "true" : "false";

                capresp.CapabilityList[0].Capability.Add(new Capability
                {
                    Key = "CameraQuickshot",
                    Value = isIdeaSE ? "false" : qsFlag
                });

                // Location, brightness, contrast and exposure are always reported as unsupported.
                capresp.CapabilityList[0].Capability.Add(new Capability
                {
                    Key = "CameraLocation",
                    Value = "false"
                });

                capresp.CapabilityList[0].Capability.Add(new Capability
                {
                    Key = "CameraBrightness",
                    Value = "false"
                });

                capresp.CapabilityList[0].Capability.Add(new Capability
                {
                    Key = "CameraContrast",
                    Value = "false"
                });

                capresp.CapabilityList[0].Capability.Add(new Capability
                {
                    Key = "CameraExposure",
                    Value = "false"
                });

                capresp.CapabilityList[0].Capability.Add(new Capability
                {
                    Key = "CameraProperties",
                    Value = isIdeaSE ? "false" : "true"
                });

                // Empty when the constructor's WMI lookup found no matching device.
                capresp.CapabilityList[0].Capability.Add(new Capability
                {
                    Key = "InstancePath",
                    Value = DeviceInstancePath
                });
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, string.Format("GetCapability: {0}", ex.Message));
            }
            // Serialized as a CapabilityResponse rather than an MmDictionary, and returned even
            // after an exception.
            response = Serializer.Serialize(capresp);
            return Task.FromResult(CoreCommon.Instance.GenerateCompletedBrokerResponseFromContractResponse(
                                CoreCommon.Instance.GenerateContractResponse(response, "CapabilityResponse")));
        }

        /// <summary>
        /// return camera setting
        /// </summary>
        /// <param name="request"></param>
        /// <param name="fnIntermediate"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public Task<BrokerResponseTask> GetCameraControls(ContractRequest request, Func<String, Boolean> fnIntermediate, CancellationToken cancelToken)
        {
            // Always describes the front camera only, with a single privacy setting.
            CameraResponse camsetting = new CameraResponse();
            string response = "";
            try
            {
                camsetting.SettingList.Add(new Evritra.Multimedia.Contracts.Camera.SettingList());
                // Asks CameraDS for the front camera name again instead of using the cached field.
                int privacy = Evritra.Multimedia.Core.CoreCamera.CameraDS.Instance.GetCameraPrivacy(Evritra.Multimedia.Core.CoreCamera.CameraDS.Instance.GetFrontInternalCameraName());
                camsetting.SettingList[0].Setting.Add(new Evritra.Multimedia.Contracts.Camera.Setting
                {
                    Key = "CameraLocation",
                    Value = "Front"
                });

                camsetting.CameraSettingList.Add(new CameraSettingList());
                camsetting.CameraSettingList[0].Camera.Add(new Camera());
                camsetting.CameraSettingList[0].Camera[0].Location = "Front";
                // Only a privacy state of exactly 1 reports "True"; 0, -2 and any other error code
                // all report "False".
                camsetting.CameraSettingList[0].Camera[0].Setting.Add(new Evritra.Multimedia.Contracts.Camera.Setting
                {
                    Key = "CameraPrivacyOn",
                    Value = privacy == 1 ? "True" : "False"
                });

                response = Serializer.Serialize(camsetting);
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, string.Format("GetCameraControls:{0}", ex.Message));
            }
            // If anything above throws, response stays an empty string and is still wrapped and
            // returned.
            return Task.FromResult(CoreCommon.Instance.GenerateCompletedBrokerResponseFromContractResponse(
                                CoreCommon.Instance.GenerateContractResponse(response, "CameraResponse")));
        }

        /// <summary>
        /// set camera setting
        /// </summary>
        /// <param name="request"></param>
        /// <param name="fnIntermediate"></param>
        /// <param name="cancelToken"></param>
        /// <returns></returns>
        public Task<BrokerResponseTask> SetCameraControls(ContractRequest request, Func<String, Boolean> fnIntermediate, CancellationToken cancelToken)
        {
            // The reply lists one entry per CameraPrivacyOn setting with the numeric result of the
            // set call.
            Evritra.Multimedia.CoreTypes.SettingsBase setting = new Evritra.Multimedia.CoreTypes.SettingsBase();
            string response;

            try
            {
                //deserialize request parameter
                CameraRequest filterParam = null;
                filterParam = Serializer.Deserialize<CameraRequest>(request.Command.Parameter);
                setting.SettingList.Add(new Evritra.Multimedia.CoreTypes.SettingList());
                // Only the first camera of the first list is considered, and only when its
                // Location is exactly "Front"; any other request produces an empty setting list.
                if (filterParam != null && filterParam.CameraSettingList.Count > 0 && filterParam.CameraSettingList[0].Camera.Count > 0
                    && filterParam.CameraSettingList[0].Camera[0].Setting.Count > 0 && filterParam.CameraSettingList[0].Camera[0].Location.Equals("Front"))
                {
                    // Keys other than CameraPrivacyOn are skipped without a reply entry.
                    for (int i = 0; i < filterParam.CameraSettingList[0].Camera[0].Setting.Count; i++)
                    {
                        string key = filterParam.CameraSettingList[0].Camera[0].Setting[i].Key;
                        string value = filterParam.CameraSettingList[0].Camera[0].Setting[i].Value;
                        if (key.Equals("CameraPrivacyOn"))
                        {
                            // 255 is reported when no set call was made or the call threw.
                            int flag_priva = 255;
                            int camPrivacy = -1;
                            // Matching is exact and case-sensitive: "True" gives 1, "False" gives
                            // 0, and "true" or any other text leaves -1 so nothing is sent and 255
                            // is reported.
                            if (value.Equals("True"))
                            {
                                camPrivacy = 1;
                            }
                            if (value.Equals("False"))
                            {
                                camPrivacy = 0;
                            }
                            try
                            {
                                // For example "False" sends 0 to the front camera and reports
                                // whatever code CameraDS returns.
                                if (camPrivacy >= 0)
                                {
                                    flag_priva = Evritra.Multimedia.Core.CoreCamera.CameraDS.Instance.SetCameraPrivacy(Evritra.Multimedia.Core.CoreCamera.CameraDS.Instance.GetFrontInternalCameraName(), camPrivacy);
                                }
                            }
                            catch (Exception ee)
                            {
                                LogHelper.WriteLog("SetCameraPrivacy: exception:" + ee.Message);
                            }

                            // The reply keeps the request key and carries the raw set result, not
                            // the read-back state.
                            setting.SettingList[0].Setting.Add(new Evritra.Multimedia.CoreTypes.Setting
                            {
                                Key = key,
                                Value = flag_priva.ToString()
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, string.Format("SetCameraControls:{0}", ex.Message));
            }

            response = Serializer.Serialize(setting);
            // Besides the normal response, a FailureData is attached with ResultCode Success and
            // the serialized response in ResultCodeGroup.
            return Task.FromResult(CoreCommon.Instance.GenerateCompletedBrokerResponseFromContractResponse(
                                CoreCommon.Instance.GenerateContractResponse(response, "SettingsBase"),
                                new FailureData()
                                {
                                    ResultCodeGroup = response,
                                    ResultCode = (int)Evritra.Modern.ImController.ImClient.Models.ResultCode.Success,
                                    ResultDescription = "ResultCodeGroup"
                                }));
        }

        /// <summary>
        /// turn off privacy mode and blur for camera when no companion settings app is installed
        /// </summary>
        /// <param name="request"></param>
        /// <param name="intermediateResponseFunction"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<BrokerResponseTask> RestoreDefaultAsync(ContractRequest request, Func<String, Boolean> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            // Resets camera state only when none of the three companion packages checked below is
            // installed; otherwise nothing is changed.
            Logger.Log(Logger.LogSeverity.Info, "RestoreDefaultAsync");

            // All three package checks must report not installed before any reset happens.
            if (!InstallationChecker.IsPackageInstalled(InstallationChecker.VantageFamilyName) && !InstallationChecker.IsPackageInstalled(InstallationChecker.VantageBetaFamilyName) && !InstallationChecker.IsPackageInstalled(InstallationChecker.SettingsForEnterpriseFamiliyName))
            {
                Logger.Log(Logger.LogSeverity.Info, "Restore Camera Privacy");
                // Writes privacy off to the cached front camera name; the return code is not
                // checked.
                CameraDS.Instance.SetCameraPrivacy(FrontCameraName, 0);

                Logger.Log(Logger.LogSeverity.Info, "Restore Camera Blur");
                UInt32 mode = 0;
                UInt32 on = 0;
                // Built from the cached profile so reserved and cap keep their values while ctrl
                // and mode are set to 0.
                BGBlurDll.BgData newData = curData;
                newData.ctrl = on;
                newData.mode = mode;
                // Only the enable key is written, and curData is not updated, so a later
                // GetCameraBGBlur reads the new state from the SDK.
                SetBGBlur((int)BgDataKey.BlurEnable, newData.data);
            }

            // Whichever branch runs, the reply is a completed task with empty data and zero
            // keep-alive minutes.
            BrokerResponseTask task = new BrokerResponseTask()
            {
                ContractResponse = new ContractResponse()
                {
                    Response = new ResponseData()
                    {
                        Data = string.Empty
                    }
                },
                KeepAliveMinutes = 0,
                IsComplete = true
            };

            return Task.FromResult(task);
        }

        /// <summary>
        /// return the keep-alive minutes for IM events
        /// </summary>
        /// <param name="eventDetails"></param>
        /// <returns></returns>
        public async Task<EventResponse> RespondToEventAsync(EventReaction eventDetails)
        {
            // Returns the keep-alive chosen by GetConfig or OptInorOut, 1 or 9000 minutes in those
            // paths; the task is already complete, so the await does not suspend.
            return await Task.FromResult(new EventResponse
            {
                KeepAliveMinutes = CoreCommon.Instance.AliveMinute,
                DataType = null,
                Parameter = null
            });
        }

        #region PrivateMethod
        /// <summary>
        /// get BGBlur via SDK
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private int GetBGBlur(ref int data)
        {
            // Returned unchanged when the SDK call throws; exceptions are only logged.
            int ret = 0;
            IntPtr pt = IntPtr.Zero;
            try
            {
                // The SDK writes the profile into a pointer-sized value, which is then narrowed to
                // int for storage in curData.data.
                ret = BGBlurDll.GetBlurProfile(ref pt);
                // data is only assigned after the call returns, so a throwing call leaves the
                // caller's value untouched.
                data = (int)pt;
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
            }

            return ret;
        }

        /// <summary>
        /// set BGBlur via SDK
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private int SetBGBlur(int key, int value)
        {
            // Returned unchanged when the SDK call throws, since the empty catch swallows every
            // exception.
            int ret = 0;

            try
            {
                // key selects which part of the profile the SDK applies (enable or profile), and
                // value is always the full packed data.
                ret = BGBlurDll.SetBlurProfile(key, value);
            }
            catch { }

            return ret;
        }

        /// <summary>
        /// return the PNPDeviceID of selected device name, and the caller should have administrator permission
        /// </summary>
        /// <param name="name">Camera Device name</param>
        /// <returns></returns>
        private string GetDeviceID(string name)
        {
            try
            {
                // Enumerates every PnP entity through WMI and returns on the first name match, so
                // with duplicate names the first one enumerated wins.
                ManagementObjectSearcher container = new ManagementObjectSearcher("select * from Win32_PnPEntity");
                foreach (ManagementObject obj in container.Get())
                {
                    // Entities with no ClassGuid are skipped.
                    if (obj["ClassGuid"] != null)
                    {
                        string guid = obj["ClassGuid"].ToString();
                        // Only two device class GUIDs are considered; entities of any other class
                        // are ignored even if their name matches.
                        if (guid == "{6bdd1fc6-810f-11d0-bec7-08002be2092f}")
                        {
                            string PNPName = (string)obj["Name"];
                            if (name != PNPName)
                                continue;

                            // The name comparison is exact and case-sensitive, so "NULL" or a
                            // slightly different name finds nothing.
                            return (string)obj["DeviceID"];
                        }
                        else if (guid == "{ca3e7ab9-b4c3-4ae6-8251-579ef933890f}")
                        {
                            // Same exact-name test for the second class, written the other way
                            // round.
                            string PNPName = (string)obj["Name"];
                            if (name == PNPName)
                                return (string)obj["DeviceID"];

                        }
                    }
                }
            }
            catch (Exception) { }
            // Returned when nothing matches or the WMI query throws, so callers get an empty
            // string rather than null.
            return String.Empty;
        }
        #endregion
    }
}
