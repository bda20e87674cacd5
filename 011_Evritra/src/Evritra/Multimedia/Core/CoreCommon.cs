/*
 * Services generic broker commands. A request's serialized parameter becomes key/value pairs, each
 * key selects a handler from a per-call lookup table, and the handler's string result is
 * serialized and wrapped into a completed broker response. Handlers read or write registry DWORD
 * and string values in a chosen view, scan running processes for a loaded module, or open control
 * panel and camera property pages. The only shared state is the lazily created singleton and its
 * AliveMinute field, which both response builders copy. Remaining members call native code, query
 * the current Windows identity, or start a 64-bit PowerShell process.
 */
using Evritra.Modern.ImController.ImClient.Models;
using System;
using System.Collections.Generic;
using Evritra.Multimedia.CoreTypes.GenericTypes;
using System.Linq;
using System.Threading;
using Evritra.Modern.Utilities.Services;
using System.Threading.Tasks;
using Evritra.Multimedia.Native.Dispatch;
using Evritra.Multimedia.Core.Trace;
using System.Security.Principal;
using System.Management.Automation;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Evritra.Multimedia.Contracts.Camera;
using Evritra.Multimedia.Core.CoreCamera;
using Windows.Devices.Enumeration;
using Evritra.Multimedia.Core.CoreSettings;
using System.Reflection;

namespace Evritra.Multimedia.Core
{
    public sealed class CoreCommon
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance on the first Instance read, once
        /// even under concurrent first reads; the private constructor prevents further instances.
        /// </summary>
        private static readonly Lazy<CoreCommon> lazy = new Lazy<CoreCommon>(() => new CoreCommon());

        public static CoreCommon Instance => lazy.Value;


        /// <summary>
        /// Both GenerateCompletedBrokerResponseFromContractResponse overloads copy this into
        /// KeepAliveMinutes, so a change affects every later response from any caller.
        /// </summary>
        public int AliveMinute = 1;      // 1 minute default

        private CoreCommon()
        {

        }

        /// <summary>
        /// These three wrappers each construct a new NativeCore for a single call and return its
        /// result unchanged.
        /// </summary>
        public string TestClrStr() => new NativeCore().TestClrStr();

        public int SendDataToRainbowCamera(string payload) => new NativeCore().SendDataToRainbowCamera(payload);

        public int SendDataToRainbowAudio(string name, string payload) => new NativeCore().SendDataToRainbowAudio(name, payload);

        /// <summary>
        /// True only when the current process token is in the built-in Administrators role; under
        /// UAC a non-elevated administrator token reports false.
        /// </summary>
        public bool IsAdmin()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            bool b = principal.IsInRole(WindowsBuiltInRole.Administrator);
            return b;
        }

        public bool IsSystem()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            return identity.IsSystem;
        }

        public ContractResponse GenerateContractResponse(string data, string dataType)
        {
            ContractResponse response = new ContractResponse
            {
                ContractVersion = "1.0.0.0",
                Response =
                    new ResponseData
                    {
                        Data = data,
                        DataType = dataType
                    }
            };

            return response;
        }

        /// <summary>
        /// Marks the task finished at 100 percent with no Error; the keep-alive is AliveMinute as
        /// read at call time.
        /// </summary>
        public BrokerResponseTask GenerateCompletedBrokerResponseFromContractResponse(ContractResponse cr)
        {

            var bresponse = new BrokerResponseTask
            {
                ContractResponse = cr,
                IsComplete = true,
                PercentageComplete = 100,
                KeepAliveMinutes = AliveMinute,
                StatusComment = "Finished"
            };

            return bresponse;
        }

        /// <summary>
        /// Same as the other overload but also attaches the failure data, so a response can be
        /// complete and carry an error together.
        /// </summary>
        public BrokerResponseTask GenerateCompletedBrokerResponseFromContractResponse(ContractResponse cr, FailureData fd)
        {

            var bresponse = new BrokerResponseTask
            {
                ContractResponse = cr,
                IsComplete = true,
                PercentageComplete = 100,
                KeepAliveMinutes = AliveMinute,
                StatusComment = "Finished",
                Error = fd
            };

            return bresponse;
        }

        /// <summary>
        /// Returns the hosted pipeline's output as strings, followed by any error-stream records
        /// prefixed "Error (stream): ".
        /// </summary>
        public List<string> RunPowershell64()
        {
            List<string> returnList = new List<string>();
            using (PowerShell powerShellInstance = PowerShell.Create())
            {
                // The sysnative folder lets a 32-bit process on 64-bit Windows reach the 64-bit
                // PowerShell. The child loads the x64 builds of three assemblies from
                // CoreRuntimeDefs.AssemblyDir, calls the entry points in the order listed, and
                // prints [intptr]::size. With -wait, the start-process command does not finish
                // until the child exits.
                string putDsVerZip = @"start-process " + Environment.GetEnvironmentVariable("windir") + @"\sysnative\WindowsPowerShell\v1.0\powershell -arg ""& { [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + @"\x64\Evritra.Multimedia.Native.Dispatch.dll'); [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + @"\x64\Evritra.Multimedia.Core.dll'); [Reflection.Assembly]::LoadFile('" + CoreRuntimeDefs.AssemblyDir + @"\x64\Evritra.Multimedia.ConsoleDispatch.dll'); [Evritra.Multimedia.ConsoleDispatch.MainEntry]::Entry('dolby', 'ds1version'); [Evritra.Multimedia.ConsoleDispatch.MainEntry]::Entry('dolby', 'pcee3smode'); [Evritra.Multimedia.ConsoleDispatch.InternalEntry]::CheckDS1('dolby'); [intptr]::size; }"" -nonewwindow -wait";
                powerShellInstance.AddScript(putDsVerZip);

                // Invoke all the commands
                foreach (var outputItem in powerShellInstance.Invoke())
                {
                    // A ToString failure records the exception text and stops reading further
                    // output, unlike the error loop below, which continues.
                    try
                    {
                        if(outputItem != null)
                        {
                            returnList.Add(outputItem.ToString());
                        }
                    }
                    catch (Exception e)
                    {
                        returnList.Add("Error: " + e.Message + "; StackTrace: " + e.StackTrace);
                        break;
                    }
                }
                // Check for error
                if (powerShellInstance.Streams.Error.Count > 0)
                {
                    foreach (var errorItem in powerShellInstance.Streams.Error)
                    {
                        try
                        {
                            if (errorItem != null)
                            {
                                returnList.Add("Error (stream): " + errorItem.ToString());
                            }
                        }
                        catch (Exception e)
                        {
                            returnList.Add("Error: " + e.Message + "; StackTrace: " + e.StackTrace);
                        }
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// Input is "Hive;Key;Name", e.g. "HKEY_LOCAL_MACHINE;SOFTWARE\App;Level" splits into three
        /// parts and reads Level from the 32-bit view. Any other part count, including a key path
        /// that itself contains ';', returns the literal "NULL".
        /// </summary>
        private string GetDword32(string input)
        {
            // Only these two hive names match, case-sensitively; any other first part throws
            // KeyNotFoundException, which reaches the catch blocks in GenericControl and
            // GenericControl2.
            Dictionary<string, RegistryHive> HiveIndex = new Dictionary<string, RegistryHive>
            {
                { "HKEY_CURRENT_USER", RegistryHive.CurrentUser },
                { "HKEY_LOCAL_MACHINE", RegistryHive.LocalMachine }
            };

            string[] args = input.Split(new char[]{ ';' });

            if(args.Length == 3)
            {
                TraceCore.Verbose("Hive: " + args[0]);
                TraceCore.Verbose("Key: " + args[1]);
                TraceCore.Verbose("Name: " + args[2]);
                return RegistryAccess.GetInt(HiveIndex[args[0]], RegistryView.Registry32, args[1], args[2]).ToString();
            }

            return "NULL";
        }

        /// <summary>
        /// Identical to GetDword32 but reads the 64-bit view, which on 64-bit Windows differs from
        /// the 32-bit view for redirected keys such as HKLM\SOFTWARE.
        /// </summary>
        private string GetDword64(string input)
        {
            Dictionary<string, RegistryHive> HiveIndex = new Dictionary<string, RegistryHive>
            {
                { "HKEY_CURRENT_USER", RegistryHive.CurrentUser },
                { "HKEY_LOCAL_MACHINE", RegistryHive.LocalMachine }
            };

            string[] args = input.Split(new char[] { ';' });

            if (args.Length == 3)
            {
                TraceCore.Verbose("Hive: " + args[0]);
                TraceCore.Verbose("Key: " + args[1]);
                TraceCore.Verbose("Name: " + args[2]);
                return RegistryAccess.GetInt(HiveIndex[args[0]], RegistryView.Registry64, args[1], args[2]).ToString();
            }

            return "NULL";
        }

        /// <summary>
        /// The view is chosen by operating system bitness, not process bitness, so a 32-bit process
        /// on 64-bit Windows still uses the 64-bit view.
        /// </summary>
        private string GetDwordAuto(string input)
        {
            if(Environment.Is64BitOperatingSystem)
            {
                return GetDword64(input);
            }

            return GetDword32(input);
        }

        /// <summary>
        /// Input is "Hive;Key;Name;Value", e.g. "HKEY_CURRENT_USER;Software\App;Mode;3" writes 3.
        /// Convert.ToInt32 throws FormatException for non-numeric text and OverflowException
        /// outside the Int32 range, and the caller's catch handles both. Any other part count
        /// writes nothing and returns "NULL".
        /// </summary>
        private string SetDword32(string input)
        {
            Dictionary<string, RegistryHive> HiveIndex = new Dictionary<string, RegistryHive>
            {
                { "HKEY_CURRENT_USER", RegistryHive.CurrentUser },
                { "HKEY_LOCAL_MACHINE", RegistryHive.LocalMachine }
            };

            string[] args = input.Split(new char[] { ';' });

            if (args.Length == 4)
            {
                TraceCore.Verbose("Hive: " + args[0]);
                TraceCore.Verbose("Key: " + args[1]);
                TraceCore.Verbose("Name: " + args[2]);
                TraceCore.Verbose("Value: " + args[3]);
                return RegistryAccess.SetInt(HiveIndex[args[0]], RegistryView.Registry32, args[1], args[2], Convert.ToInt32(args[3])).ToString();
            }

            return "NULL";
        }

        /// <summary>
        /// Same parsing and write as SetDword32, against the 64-bit view.
        /// </summary>
        private string SetDword64(string input)
        {
            Dictionary<string, RegistryHive> HiveIndex = new Dictionary<string, RegistryHive>
            {
                { "HKEY_CURRENT_USER", RegistryHive.CurrentUser },
                { "HKEY_LOCAL_MACHINE", RegistryHive.LocalMachine }
            };

            string[] args = input.Split(new char[] { ';' });

            if (args.Length == 4)
            {
                TraceCore.Verbose("Hive: " + args[0]);
                TraceCore.Verbose("Key: " + args[1]);
                TraceCore.Verbose("Name: " + args[2]);
                TraceCore.Verbose("Value: " + args[3]);
                return RegistryAccess.SetInt(HiveIndex[args[0]], RegistryView.Registry64, args[1], args[2], Convert.ToInt32(args[3])).ToString();
            }

            return "NULL";
        }

        /// <summary>
        /// Same bitness rule as GetDwordAuto.
        /// </summary>
        private string SetDwordAuto(string input)
        {
            if (Environment.Is64BitOperatingSystem)
            {
                return SetDword64(input);
            }

            return SetDword32(input);
        }

        /// <summary>
        /// String counterpart of GetDword32, with the same three-part input and "NULL" fallback;
        /// GetString's value is returned as is.
        /// </summary>
        private string GetSz32(string input)
        {
            Dictionary<string, RegistryHive> HiveIndex = new Dictionary<string, RegistryHive>
            {
                { "HKEY_CURRENT_USER", RegistryHive.CurrentUser },
                { "HKEY_LOCAL_MACHINE", RegistryHive.LocalMachine }
            };

            string[] args = input.Split(new char[] { ';' });

            if (args.Length == 3)
            {
                TraceCore.Verbose("Hive: " + args[0]);
                TraceCore.Verbose("Key: " + args[1]);
                TraceCore.Verbose("Name: " + args[2]);
                return RegistryAccess.GetString(HiveIndex[args[0]], RegistryView.Registry32, args[1], args[2]);
            }

            return "NULL";
        }

        private string GetSz64(string input)
        {
            Dictionary<string, RegistryHive> HiveIndex = new Dictionary<string, RegistryHive>
            {
                { "HKEY_CURRENT_USER", RegistryHive.CurrentUser },
                { "HKEY_LOCAL_MACHINE", RegistryHive.LocalMachine }
            };

            string[] args = input.Split(new char[] { ';' });

            if (args.Length == 3)
            {
                TraceCore.Verbose("Hive: " + args[0]);
                TraceCore.Verbose("Key: " + args[1]);
                TraceCore.Verbose("Name: " + args[2]);
                return RegistryAccess.GetString(HiveIndex[args[0]], RegistryView.Registry64, args[1], args[2]);
            }

            return "NULL";
        }

        private string GetSzAuto(string input)
        {
            if (Environment.Is64BitOperatingSystem)
            {
                return GetSz64(input);
            }

            return GetSz32(input);
        }

        /// <summary>
        /// Returns "True" if any running process has a module whose name equals input by ordinal,
        /// case-sensitive comparison ("a.dll" does not match "A.dll"), else "False". Scanning
        /// continues after a match.
        /// </summary>
        private string IsDllLoaded(string input)
        {
            Process[] processes = Process.GetProcesses();
            bool boolVal = false;
            foreach(var process in processes)
            {
                try
                {
                    TraceCore.Verbose($"Process: {process.ProcessName} ({process.Id})");
                    // Reading Modules can throw for processes that cannot be inspected or have
                    // exited; the catch skips that process and moves on.
                    foreach (ProcessModule mod in process.Modules)
                    {
                        TraceCore.Verbose($"    Module: {mod.ModuleName}");
                        if(mod.ModuleName.Equals(input))
                        {
                            boolVal = true;
                        }
                    }
                }
                catch(Exception e)
                {
                    TraceCore.Verbose(e.Message + Environment.NewLine + e.StackTrace);
                }
            }
            return boolVal.ToString();
        }

        /// <summary>
        /// Ignores input and starts control.exe with sticpl.cpl; "true" is returned without
        /// checking anything from that call.
        /// </summary>
        private string LaunchScannersAndCameras(string input)
        {
            // hidden used
            ProcessExec.HiddenExecuteSync("control.exe", "sticpl.cpl", false);
            return "true";
        }

        /// <summary>
        /// "front" or "rear" in any letter case opens the matching internal camera's property pages
        /// with Panel.Front or Panel.Back; anything else opens nothing and returns "false".
        /// </summary>
        private string LaunchCameraPropertyPage(string input)
        {
            if (input.Equals("front", StringComparison.OrdinalIgnoreCase))
            {
                string frontCameraName = CameraDS.Instance.GetFrontInternalCameraName();
                CameraDS.Instance.LaunchPropertyPages(frontCameraName, Panel.Front);
                return "true";
            }
            else if (input.Equals("rear", StringComparison.OrdinalIgnoreCase))
            {
                string rearCameraName = CameraDS.Instance.GetRearInternalCameraName();
                CameraDS.Instance.LaunchPropertyPages(rearCameraName, Panel.Back);
                return "true";
            }
            else
            {
                return "false";
            }
        }

        /// <summary>
        /// Uses only the first pair of the first item list. E.g. Key "GET_REGISTRY_DWORD" with
        /// Value "HKEY_CURRENT_USER;Software\App;Mode" yields one pair, Key "Result" holding the
        /// handler's string. With no pairs, an unknown key, or a throwing handler, the response
        /// still completes but holds an empty MmDictionary.
        /// </summary>
        public Task<BrokerResponseTask> GenericControl(ContractRequest request, Func<string, bool> fnIntermediate,
            CancellationToken cancelToken)
        {
            MmDictionary ssResp = new MmDictionary();

            // This table lacks the string reads and launch commands that GenericControl2 offers,
            // so those keys fail here with KeyNotFoundException.
            Dictionary<string, Func<string, string>> FuncIndex = new Dictionary<string, Func<string, string>>
            {
                { "GET_REGISTRY_DWORD32" , GetDword32 },
                { "GET_REGISTRY_DWORD64", GetDword64 },
                { "GET_REGISTRY_DWORD", GetDwordAuto },
                { "SET_REGISTRY_DWORD32", SetDword32 },
                { "SET_REGISTRY_DWORD64", SetDword64 },
                { "SET_REGISTRY_DWORD", SetDwordAuto },
                { "IS_DLL_LOADED", IsDllLoaded }
            };

            try
            {
                string key = null;
                string value = null;
                MmDictionary gct = Serializer.Deserialize<MmDictionary>(request.Command.Parameter);
                if (gct.Items.Count() > 0 && gct.Items[0].Item.Count() > 0)
                {
                    key = gct.Items[0].Item[0].Key;
                    value = gct.Items[0].Item[0].Value;
                    TraceCore.Verbose("Key (param) = " + key);
                    TraceCore.Verbose("Value (param) = " + value);

                    try
                    {
                        // The lookup and handler run before ssResp is touched, so a failure leaves
                        // no partial Result entry.
                        string dwValue = FuncIndex[key](value);

                        ssResp.Items.Add(new MmDictionaryKeyValueList());
                        ssResp.Items[0].Item.Add(new MmDictionaryKeyValueListItem());
                        ssResp.Items[0].Item[0].Key = "Result";
                        ssResp.Items[0].Item[0].Value = dwValue.ToString();
                    }
                    catch(Exception e)
                    {
                        TraceCore.Verbose(e.Message + Environment.NewLine + e.StackTrace);
                    }
                }
            }
            catch (Exception e)
            {
                TraceCore.Verbose(e.Message + Environment.NewLine + e.StackTrace);
            }

            string json = Serializer.Serialize(ssResp);

            return Task.FromResult(Instance.GenerateCompletedBrokerResponseFromContractResponse(Instance.GenerateContractResponse(json, "MmDictionary")));
        }

        /// <summary>
        /// Processes every pair of every control item in order and continues past failures. Each
        /// success is added under the response item with the same index as its request item, keyed
        /// "key:value"; failed pairs are only traced and leave no entry.
        /// </summary>
        public Task<BrokerResponseTask> GenericControl2(ContractRequest request, Func<string, bool> fnIntermediate,
            CancellationToken cancelToken)
        {
            GenericControlType ssResp = new GenericControlType();

            Dictionary<string, Func<string, string>> FuncIndex = new Dictionary<string, Func<string, string>>
            {
                { "GET_REGISTRY_DWORD32" , GetDword32 },
                { "GET_REGISTRY_DWORD64", GetDword64 },
                { "GET_REGISTRY_DWORD", GetDwordAuto },
                { "SET_REGISTRY_DWORD32", SetDword32 },
                { "SET_REGISTRY_DWORD64", SetDword64 },
                { "SET_REGISTRY_DWORD", SetDwordAuto },
                { "GET_REGISTRY_SZ32", GetSz32 },
                { "GET_REGISTRY_SZ64", GetSz64 },
                { "GET_REGISTRY_SZ", GetSzAuto },
                { "IS_DLL_LOADED", IsDllLoaded },
                { "LAUNCH_SCANNERS_CAMERAS", LaunchScannersAndCameras },
                { "LAUNCH_CAMERA_PROPPAGE", LaunchCameraPropertyPage }
            };

            try
            {
                string key = null;
                string value = null;
                // A deserialization exception, or a null result once gct.ControlItems is read,
                // goes to the outer catch and yields an empty response.
                GenericControlType gct = Serializer.Deserialize<GenericControlType>(request.Command.Parameter);
                if (gct.ControlItems.Count() > 0)
                {
                    for(int i = 0; i < gct.ControlItems.Count(); i++)
                    {
                        if (gct.ControlItems[i].KeyValueControls.Count() > 0)
                        {
                            for(int j = 0; j < gct.ControlItems[i].KeyValueControls.Count(); j++)
                            {
                                key = gct.ControlItems[i].KeyValueControls[j].Key;
                                value = gct.ControlItems[i].KeyValueControls[j].Value;
                                TraceCore.Verbose($"ITR[{i}][{j}] Key (param) = " + key);
                                TraceCore.Verbose($"ITR[{i}][{j}] Value (param) = " + value);

                                try
                                {
                                    string dwValue = FuncIndex[key](value);

                                    // Pads the list so response index i matches request index i.
                                    // If only request item 2 succeeds, empty items 0 and 1 are
                                    // added first; items after the last success are not padded.
                                    while (ssResp.ControlItems.Count <= i)
                                        ssResp.ControlItems.Add(new ControlItem());
                                    ssResp.ControlItems[i].KeyValueControls.Add(new KeyValueControl { Key = key + ":" + value, Value = dwValue.ToString() });
                                }
                                catch (Exception e)
                                {
                                    // The [i][j] prefix identifies the failed pair, and the inner
                                    // loop continues with the next one.
                                    TraceCore.Verbose($"ITR[{i}][{j}] " + e.Message + Environment.NewLine + e.StackTrace);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                TraceCore.Verbose(e.Message + Environment.NewLine + e.StackTrace);
            }

            string json = Serializer.Serialize(ssResp);

            return Task.FromResult(Instance.GenerateCompletedBrokerResponseFromContractResponse(Instance.GenerateContractResponse(json, "GenericControlType")));
        }

        /// <summary>
        /// tmp starts at -1, and the native result is accepted only when the status is 0 and tmp is
        /// not negative. Status 0 with 2 gives 2, while a non-zero status or an unchanged -1 gives
        /// -1.
        /// </summary>
        public int GetQuickshotState()
        {
            int tmp = -1;
            int returnValue = new NativeCore().GetQuickshotState(ref tmp);
            TraceCore.Verbose("Return value: " + returnValue);
            TraceCore.Verbose("Ref tmp (actual): " + tmp);
            if (returnValue == 0 && tmp > -1)
            {
                return tmp;
            }
            else
            {
                return -1;
            }
        }
    }
}
