/*
 * Wraps the native MacroKeyModule.dll in one shared instance that reads, records, edits and binds
 * keyboard macros. It converts between the native numeric key codes and the string key names used
 * by the GamingUtilities request and response types. The constructor initializes the native
 * module, then calls GetAllInfo. GetAllInfo reads the keyboard type from the registry, builds the
 * key-name tables and, with automatic mapping on, binds each programmable key to a macro number.
 * Later calls rely on those tables: GetAllInfo and GetMacroKey turn native codes into names, and
 * SetMacroKey and SetKeyMapMacro turn names back into codes. After construction, the instance
 * methods that call into the native module share one lock, so calls made through them run one at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Contracts.MagicYKey;
using System.Runtime.InteropServices;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.NerveCenterUPlugin
{

    /// <summary>
    /// Instances are created only through GetInstance, because the constructor is private.
    /// </summary>
    class MacroKeyAgent
    {
        /// <summary>
        /// Created lazily by GetInstance. g_lockObj guards that creation, and g_functionlockObj
        /// serializes the macro operations below.
        /// </summary>
        private static MacroKeyAgent g_instance = null; 
        private static readonly object g_lockObj = new object();
        private static readonly object g_functionlockObj = new object();

        /// <summary>
        /// Filled as an array by GetKeyMapMacroItem. Structs marshal sequentially by default, so
        /// the field order here is the order the native side writes.
        /// </summary>
        public struct KeyMap
        {
            public uint originalKey; //宏对应的键值
            public uint macroName;  //宏的名字
        };
        /// <summary>
        /// One entry per stored macro, as returned by GetAllMacroItems. GetAllInfo keeps only names
        /// 1 to 10 and treats a delay of 1 as true and any other value as false.
        /// </summary>
        public struct MacroAtrribute
        {
            public uint macroName;  //宏的名字
            public uint loop;   //宏是否循环  0-不循环  1-循环
            public uint delay;  //宏是否延迟  1-延迟  0-不延迟
        };
        /// <summary>
        /// Every entry point uses the cdecl convention. The constructor calls InitDll before any
        /// other entry point, and the finalizer calls UnInitDll.
        /// </summary>
        [DllImport(@"MacroKeyModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void InitDll();
        [DllImport(@"MacroKeyModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void UnInitDll();
        [DllImport(@"MacroKeyModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void OpenDll();
        /// <summary>
        /// StartRecordKey passes isdelay as 1 or 0, converted from a bool.
        /// </summary>
        [DllImport(@"MacroKeyModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void StartRecord(int macroname,int isdelay, int loop);
        [DllImport(@"MacroKeyModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void StopRecord(int exception);
        [DllImport(@"MacroKeyModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void SetClear(int macroname);
        [DllImport(@"MacroKeyModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void SetMacroLoop(int macroname,int loop);
        [DllImport(@"MacroKeyModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void SetMacroIsSupportDelay(int macroname,int delay);
        [DllImport(@"MacroKeyModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void AddMacroKey(int macroname, int keyValue, int keyStatus, int delay);
        /// <summary>
        /// Returns how many keys GetItem can read and fills the loop and delay flags. GetMacroKey
        /// reads indices 0 to count - 1. Neither call takes a macro name.
        /// </summary>
        [DllImport(@"MacroKeyModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int GetCount(ref uint loop, ref uint delay);
        [DllImport(@"MacroKeyModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void GetItem(int index, ref uint keyValue, ref uint keyStatus, ref uint timedelay);
        [DllImport(@"MacroKeyModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void KeyMapMacro(int key, int macroName);
        [DllImport(@"MacroKeyModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int GetKeyMapMacroCount();
        /// <summary>
        /// The caller allocates the array, sized from GetKeyMapMacroCount. GetAllMacroItems below
        /// works the same way with GetAllMacroCount.
        /// </summary>
        [DllImport(@"MacroKeyModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void GetKeyMapMacroItem([MarshalAs(UnmanagedType.LPArray), Out]KeyMap[] keymap);
        [DllImport(@"MacroKeyModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int GetAllMacroCount();
        [DllImport(@"MacroKeyModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void GetAllMacroItems([MarshalAs(UnmanagedType.LPArray), Out]MacroAtrribute[] macroAtrribute);
        /// <summary>
        /// Per-macro counterparts of GetCount and GetItem. GetAllInfo reads each kept macro with
        /// index 0 to count - 1.
        /// </summary>
        [DllImport(@"MacroKeyModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int GetMacroKeyCount(int mcroName);
        [DllImport(@"MacroKeyModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void GetMacroKeyItem(int mcroname, int index, ref uint keyValue, ref uint keyStatus, ref uint timedelay);
        /// <summary>
        /// Called once at the end of SetMacroKey, after every listed macro has been rebuilt.
        /// </summary>
        [DllImport(@"MacroKeyModule.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void SaveMacroKeyXML();

        /// <summary>
        /// Maps key names ("M1", "M2"... or "NumPad0"...) to native key codes. GetAllInfo
        /// overwrites entries but never removes them. SetKeyMapMacro reads the map, and GetAllInfo
        /// also looks it up in reverse.
        /// </summary>
        private Dictionary<string, int> keyscancodeMap = new Dictionary<string, int>();
        /// <summary>
        /// Maps the character codes '0' to '9' (48 to 57) to "0" to "9". Keys.D0 to D9 share those
        /// codes, so a recorded 53 displays as "5" rather than "D5".
        /// </summary>
        private Dictionary<uint, string> numKeyCodeStringMap = new Dictionary<uint, string>();
        /// <summary>
        /// Keyboard type read from the registry. 1 means scancodes listed in the registry, 2 means
        /// the numeric keypad, and 0 is the default when the read fails.
        /// </summary>
        private int Type;
        /// <summary>
        /// Read once in the constructor. When set, GetAllInfo binds each listed key to its macro
        /// number on every call.
        /// </summary>
        private bool bIsAutoMapMacro;
        /// <summary>
        /// InitDll must come before GetAllInfo, which queries the native module for mapped keys and
        /// macros.
        /// </summary>
        private MacroKeyAgent()
        {
            bIsAutoMapMacro = IsAutoMapMacro();
            InitDll();
            GetAllInfo();
        }

        ~MacroKeyAgent()
        {
            UnInitDll();
        }


        //用于修改操作重映射的开关

        public bool IsAutoMapMacro()
        {
            return true;
        }

        /// <summary>
        /// To execute the app of LPM
        /// </summary>
        /// <returns></returns>
        public GamingZoneCommonResponse LanchUWP()
        {
            // Reports Success whatever ShellExecute returns.
            GamingZoneCommonResponse result = new GamingZoneCommonResponse();

            Evritra.Modern.Plugins.GamingUtilities.ProcessMgr.ShellExecute(IntPtr.Zero, "open", "evritra-companion:PARAM?featureId=F5DDCA3F-7C86-4EBA-B31D-F54CCCC114C2&pageid=KeyLock.html&pagename=KeyLock&section=3", "", "", ProcessMgr.ShowCommands.SW_SHOWNORMAL);
            result.Didsuccess = "Success";
            return result;
        }

        public CapabilityResponse GetCapability()
        {
            CapabilityResponse capabilities = new CapabilityResponse();
            Type = 0;
            // The capability is set only when the registry value is read and is nonzero. Otherwise
            // the response keeps its default Capabilities.
            if (GetRegistryInt(Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\MagicYKeyPlugin", "type", ref Type) && Type != 0)
            {
                capabilities.Capabilities = CapabilityType.MacroKeyfeature;
            }
            return capabilities;
        }

        //得到string类型值
        public bool GetRegistryString(RegistryKey root, string subkey, string name, ref string outValue)
        {
            try
            {
                outValue = "";
                // Opened read-only. A missing subkey returns false with outValue empty. A missing
                // value yields "" but still returns true, because GetValue is given "" as its
                // default.
                RegistryKey regKeycu = root.OpenSubKey(subkey, false);
                if (regKeycu != null)
                {
                    // A value that is not a string makes the cast throw. The catch then logs the
                    // error and the method returns false.
                    outValue = (string)regKeycu.GetValue(name, "");
                    regKeycu.Close();
                    root.Close();
                    return true;
                }

            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, "Failed to MacroKeyAgent GetRegistryString.{0} subkey {1}\n", e.Message, subkey);
            }

            return false;

        }
        //得到dword类型
        public bool GetRegistryInt(RegistryKey root, string subkey, string name, ref int outValue)
        {

            try
            {
                // outValue is reset first, so it reads 0 on every failure path.
                outValue = 0;
                RegistryKey regKeycu = root.OpenSubKey(subkey, false);
                if (regKeycu != null)
                {
                    // A missing value or a non-DWORD value makes the unboxing cast throw. The
                    // catch logs it and the method returns false with outValue at 0.
                    outValue = (int)regKeycu.GetValue(name);
                    regKeycu.Close();
                    root.Close();
                    return true;
                }

            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, "Failed to GetRegistryInt.{0} subkey {1}\n", e.Message, subkey);
            }

            return false;
        }






        // 主界面使用到  
        /// <summary>
        /// 获取当前键盘类型，键盘上需要设置的键值、已经设置好的键值信息，宏组件设置
        /// </summary>
        /// <returns></returns>
        /// 

        public AllKeyInfo GetAllInfo()
        {
            // Also runs from the constructor, before any other instance call.
            lock (g_functionlockObj)
            {
                AllKeyInfo defValueInfo = new AllKeyInfo();
                KeyboardType allKeyType = new KeyboardType();
                // 取得各种键盘支持的最大个数的键值设置     
                List<KeyType> defValueList = new List<KeyType>();
                Type = 0;
                // The return value is ignored. If the read fails, Type stays 0, neither branch
                // below runs, and KeyboardTypeSetting comes back empty.
                GetRegistryInt(Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\MagicYKeyPlugin", "type", ref Type);
                allKeyType.Type = Type;
                // Rebuilt on every call, which is harmless because the same ten entries are
                // written each time.
                for (uint i = '0'; i <= '9'; ++i)
                {
                    numKeyCodeStringMap[i] = (i - '0').ToString();
                }
                if (Type == 1)
                {
                    string outKeyInfo = "";
                    if (GetRegistryString(Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\MagicYKeyPlugin", "keyinfo", ref outKeyInfo) && outKeyInfo != "")
                    {
                        // The first field is the key count and the rest are scancodes. For
                        // example, "3,59,60,61" yields M1→59, M2→60 and M3→61, and binds those
                        // keys to macros 1, 2 and 3.
                        string[] keyScancodeStrings = outKeyInfo.Split(',');
                        int keyScancodeStringNumber = Convert.ToInt32(keyScancodeStrings[0]);
                        // A count larger than the number of fields after it throws
                        // IndexOutOfRangeException out of GetAllInfo, and nothing catches it here.
                        for (int i = 1; i <= keyScancodeStringNumber; ++i)
                        {
                            string key = string.Format("M{0}", i);
                            keyscancodeMap[key] = Convert.ToInt32(keyScancodeStrings[i]);
                            KeyType element = new KeyType();
                            element.Key = key;
                            defValueList.Add(element);
                            if (bIsAutoMapMacro)
                            {
                                KeyMapMacro(keyscancodeMap[key], i);
                            }
                        }
                    }
                }

                else if (Type == 2)
                {
                    // Uses Keys.NumPad0 to NumPad9 (codes 96 to 105) under their enum names. With
                    // auto-mapping, NumPad0 is bound to macro 1 and NumPad9 to macro 10.
                    for (int i = 0; i <= 9; ++i)
                    {
                        int ikey = (int)Keys.NumPad0 + i;
                        string key = Enum.GetName(typeof(Keys), ikey);
                        keyscancodeMap[key] = ikey;
                        KeyType element = new KeyType();
                        element.Key = key;
                        defValueList.Add(element);
                        if (bIsAutoMapMacro)
                        {
                            KeyMapMacro(keyscancodeMap[key], i + 1);
                        }

                    }
                }
                allKeyType.KeyboardTypeSetting = defValueList.ToArray();
                defValueInfo.KeyboardType = allKeyType;

                // 取得已经设置的按键     
                KeyMapMacroValue allKeyMapVlue = new KeyMapMacroValue();
                // Reads the current key-to-macro bindings. When the count is 0,
                // KeyMapMacroValueSetting is left unset.
                int iKeyCount = GetKeyMapMacroCount();
                if (iKeyCount > 0)
                {
                    List<KeyMapMacro> defValueList2 = new List<KeyMapMacro>();
                    KeyMap[] keymas = new KeyMap[iKeyCount];
                    GetKeyMapMacroItem(keymas);
                    for (int i = 0; i < iKeyCount; ++i)
                    {
                        KeyMapMacro element2 = new KeyMapMacro();
                        // Reverse lookup by code. A code that matches no known key name yields a
                        // null Key, because that is the default of KeyValuePair<string,int>.
                        element2.Key = keyscancodeMap.FirstOrDefault(q => q.Value == keymas[i].originalKey).Key;
                        element2.MacroName = (int)keymas[i].macroName;
                        defValueList2.Add(element2);
                    }
                    allKeyMapVlue.KeyMapMacroValueSetting = defValueList2.ToArray();
                }

                defValueInfo.KeyMapMacroValue = allKeyMapVlue;

                // 取得宏信息     
                iKeyCount = GetAllMacroCount();

                // 宏默认值设置
                MacroKeyValue allMacroKeyValue = new MacroKeyValue();

                if (iKeyCount > 0)
                {
                    //宏列表
                    List<MacroList> defValueList3 = new List<MacroList>();

                    // All macro attributes are read in one call into an array sized by
                    // GetAllMacroCount.
                    MacroAtrribute[] MacroAtrribs = new MacroAtrribute[iKeyCount];

                    GetAllMacroItems(MacroAtrribs);

                    for (int i = 0; i < iKeyCount; ++i)
                    {
                        // Only macro names 1 to 10 are returned. Macros outside that range are
                        // skipped, along with their keys.
                        if (MacroAtrribs[i].macroName <= 10 && MacroAtrribs[i].macroName >= 1)
                        {
                            MacroList element3 = new MacroList();
                            List<MacroKey> defValueList4 = new List<MacroKey>();
                            element3.Name = (int)MacroAtrribs[i].macroName;
                            element3.Loop = (int)MacroAtrribs[i].loop;
                            element3.Delay = (MacroAtrribs[i].delay == 1) ? true : false;

                            int keycounts = GetMacroKeyCount(element3.Name);

                            for (int j = 0; j < keycounts; ++j)
                            {
                                MacroKey element4 = new MacroKey();
                                uint nkeyValue = 0, nkeyStatus = 0, ntimedelay = 0;
                                GetMacroKeyItem(element3.Name, j, ref nkeyValue, ref nkeyStatus, ref ntimedelay);

                                // Digit codes become "0" to "9" through numKeyCodeStringMap. Any
                                // other code falls back to its Keys enum name, for example 65 →
                                // "A".
                                string managedKeys = null;
                                managedKeys = numKeyCodeStringMap.FirstOrDefault(q => q.Key == nkeyValue).Value;
                                if (managedKeys != null)
                                {
                                    element4.KeyValue = managedKeys;
                                }
                                else
                                {
                                    // A code that is not a Keys member gives a null KeyValue.
                                    element4.KeyValue = Enum.GetName(typeof(Keys), nkeyValue);
                                }
                                element4.KeyStatus = (int)nkeyStatus;
                                element4.TimeDelay = (int)ntimedelay;
                                defValueList4.Add(element4);
                            }

                            element3.MacroKeySetting = defValueList4.ToArray();
                            defValueList3.Add(element3);
                        }
                    }
                    allMacroKeyValue.MacroKeyValueSettingList = defValueList3.ToArray();
                }
                defValueInfo.MacroKeyValue = allMacroKeyValue;

                return defValueInfo;

            }

        }



        //设置宏信息

        public GamingZoneCommonResponse SetMacroKey(MacroKeyValue keyvalue)
        {
            lock (g_functionlockObj)
            {
                GamingZoneCommonResponse result = new GamingZoneCommonResponse();

                // Each listed macro is cleared first and its keys are then appended in order. A
                // null MacroKeySetting therefore leaves that macro empty.
                foreach (MacroList element in keyvalue.MacroKeyValueSettingList)
                {
                    SetClear(element.Name);

                    if (element.MacroKeySetting != null)
                    {
                        foreach (MacroKey keyelement in element.MacroKeySetting)
                        {
                            uint nkeyValue = 0;
                            // Reverse of the display mapping: "5" → 53. No match returns the
                            // default key 0, which sends the name to the Keys parse below.
                            nkeyValue = numKeyCodeStringMap.FirstOrDefault(q => q.Value == keyelement.KeyValue).Key;
                            if (nkeyValue == 0)
                            {
                                // Parses a Keys name such as "A". GetHashCode on an int-based enum
                                // yields its numeric value, 65 here. An unknown name throws
                                // ArgumentException.
                                nkeyValue = (uint)Enum.Parse(typeof(Keys), keyelement.KeyValue).GetHashCode();
                            }
                            AddMacroKey(element.Name, (int)nkeyValue, keyelement.KeyStatus, keyelement.TimeDelay);
                        }

                    }

                }
                // Persists all the changes above in one save, after every listed macro has been
                // rebuilt.
                SaveMacroKeyXML();
                result.Didsuccess = "Success";
                return result;
            }
        }


        //设置循环方式
        public GamingZoneCommonResponse SetLoop(int macroname, int loop)
        {
            lock (g_functionlockObj)
            {
                GamingZoneCommonResponse result = new GamingZoneCommonResponse();
                // The loop value goes to the native module unchanged. MacroAtrribute documents 0
                // as no loop and 1 as loop.
                SetMacroLoop(macroname, loop);
                result.Didsuccess = "Success";
                return result;
            }
        }

        //设置延迟方式
        public GamingZoneCommonResponse SetDelay(int macroname, bool delay)
        {
            lock (g_functionlockObj)
            {
                GamingZoneCommonResponse result = new GamingZoneCommonResponse();
                // The bool becomes 1 or 0 for the native call, matching how GetAllInfo decodes
                // delay.
                SetMacroIsSupportDelay(macroname, delay == true ? 1 : 0);
                result.Didsuccess = "Success";
                return result;
            }
        }

        //设置录制宏开关
        public GamingZoneCommonResponse SetRecordSwitch(bool isOpen)
        {
            lock (g_functionlockObj)
            {
                GamingZoneCommonResponse result = new GamingZoneCommonResponse();
                result.Didsuccess = "Success";
                return result;
            }
        }

        //开始录制  "StartRecordKey"
        public GamingZoneCommonResponse StartRecordKey(int macroname, bool delay, int loop)
        {
            lock (g_functionlockObj)
            {
                GamingZoneCommonResponse result = new GamingZoneCommonResponse();
                // Starts recording into the given macro with its delay and loop flags.
                // StopRecordKey ends the recording.
                StartRecord(macroname, delay == true ? 1 : 0, loop);
                result.Didsuccess = "Success";
                return result;
            }
        }

        //结束录制
        public GamingZoneCommonResponse StopRecordKey(int exception)
        {
            lock (g_functionlockObj)
            {
                GamingZoneCommonResponse result = new GamingZoneCommonResponse();
                // The exception argument is passed through to the native StopRecord unchanged.
                StopRecord(exception);
                result.Didsuccess = "Success";
                return result;
            }
        }

        // 取得宏按键值以列表形式呈现
        public MacroKeyValue GetMacroKey(int macroname)
        {

            lock (g_functionlockObj)
            {
                MacroKeyValue singleMacroKey = new MacroKeyValue();
                MacroList singleMacroSetting = new MacroList();
                uint loop = 0, delay = 0;
                // GetCount and GetItem take no macro name. The keys come from whatever sequence
                // the native module returns, and macroname only labels the result.
                int keyamount = GetCount(ref loop, ref delay);
                singleMacroSetting.Loop = (int)loop;
                singleMacroSetting.Delay = (delay == 1) ? true : false;
                singleMacroSetting.Name = macroname;
                List<MacroKey> singleMacroSettingList = new List<MacroKey>();
                for (int i = 0; i < keyamount; i++)
                {
                    MacroKey defValue = new MacroKey();
                    uint nkeyValue = 0, nkeyStatus = 0, ntimedelay = 0;
                    GetItem(i, ref nkeyValue, ref nkeyStatus, ref ntimedelay);

                    string managedKeys = null;
                    managedKeys = numKeyCodeStringMap.FirstOrDefault(q => q.Key == nkeyValue).Value;
                    if (managedKeys != null)
                    {
                        defValue.KeyValue = managedKeys;
                    }
                    else
                    {
                        defValue.KeyValue = Enum.GetName(typeof(Keys), nkeyValue);
                    }
                    defValue.KeyStatus = (int)nkeyStatus;
                    defValue.TimeDelay = (int)ntimedelay;
                    singleMacroSettingList.Add(defValue);
                }
                List<MacroList> macroKeyValueSettingList = new List<MacroList>();
                singleMacroSetting.MacroKeySetting = singleMacroSettingList.ToArray();
                macroKeyValueSettingList.Add(singleMacroSetting);
                // Always wraps exactly one MacroList, so callers read element 0.
                singleMacroKey.MacroKeyValueSettingList = macroKeyValueSettingList.ToArray();
                return singleMacroKey;

            }
        }


        //键盘映射
        public GamingZoneCommonResponse SetKeyMapMacro(KeyMapMacroValue keyMap)
        {
            lock (g_functionlockObj)
            {
                GamingZoneCommonResponse result = new GamingZoneCommonResponse();

                foreach (KeyMapMacro element in keyMap.KeyMapMacroValueSetting)
                {
                    // Each name is resolved through keyscancodeMap, so it must come from a
                    // GetAllInfo listing. An unknown name throws KeyNotFoundException after the
                    // earlier entries have already been applied.
                    KeyMapMacro(keyscancodeMap[element.Key], element.MacroName);

                }
                result.Didsuccess = "Success";
                return result;
            }
        }

        //删除宏内容
        public GamingZoneCommonResponse DeleteMacro(int macroname)
        {
            lock (g_functionlockObj)
            {
                GamingZoneCommonResponse result = new GamingZoneCommonResponse();
                // Clears the macro's keys through the same native call that SetMacroKey uses
                // before rebuilding.
                SetClear(macroname);
                result.Didsuccess = "Success";
                return result;
            }
        }
        //单例对象
        public static MacroKeyAgent GetInstance()
        {
            // Double-checked locking. The outer test avoids taking g_lockObj once the instance
            // exists, and the inner test stops two racing callers from both constructing it.
            if (g_instance == null)
            {
                lock (g_lockObj)
                {
                    if (g_instance == null)
                        g_instance = new MacroKeyAgent();
                }
            }
            return g_instance;
        }
    }
}
