/*
 * Reads location-permission state from the Windows registry and watches registry keys for changes.
 * GetDetailedLocationPermission reads four settings: the system-wide one from HKLM, then the
 * per-user, companion-package and beta-package ones from HKCU. For the first three it tries the
 * RS4 consent-store key first and an RS3 key as a fallback. The companion RS3 path embeds a
 * package SID that GetCompanionPackageSSID looks up in HKLM each time
 * LocationForCompanionRegKey_RS3 is read. StartRegistryMonitor runs a thread that re-arms a native
 * change notification on one key and calls a callback for each change until an exit handle is
 * signaled, while LocationPermissionEventArgs pairs two results of the same four-slot shape.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.Utilities.Services.Logging;
using Microsoft.Win32;

namespace FenvoRo
{
    /// <summary>
    /// Holds only static members, so it keeps no instance state; the registry paths and value names
    /// below are shared by every caller and are read again on each call.
    /// </summary>
    public class LocationPermissionCheck
    {
        /// <summary>
        /// Read under the HKLM base key, not HKCU; GetCompanionPackageSSID scans its subkey names
        /// for the companion prefix and publisher suffix.
        /// </summary>
        static string REGKEY_PRE_FOR_PACKAGE_SSID = @"SOFTWARE\Microsoft\SecurityManager\CapAuthz\ApplicationsEx\";

        // The registry key under which stores the SSID of EvritraCompanion.exe's package
        // "SID" of package "E046963F.EvritraCompanion_4.9.51.20_x64__k1h2ywk1493x8", equals to value of
        // Applications\EvritraCompanion.exe_8cbe89db24dffb9d37abe6637e1c9ccba7f1c2ec_x86_x64\PackageSID
        // there are some folder names starting with E046963F.EvritraCompanion, some of them are deleted, so use FirstOrDefalut.
        static string REGVAL_FOR_PACKAGE_SSID = "PackageSid";

        #region location permission for system, windows 10 RS4
        // system - true, all user can use location - Allow
        // system - false, user can decide whether to allow everyone, but every user can change the setting later
        // (if the radio button on page of the settings app is locked, meaning user will be prompt when specific app request location)
        // - Prompt
        // system - false, all user cannot
        // unknown, value is not available, request only (not define in virtual store)
        // https://docs.microsoft.com/en-us/windows/privacy/manage-connections-from-windows-operating-system-components-to-microsoft-services
        // System level Denied to HKLM and don’t matter whatever you are setting on HKCU, then the system level denied will take precedence of the HKCU.
        // Allow permission of location for all system
        public static string REGKEY_LOCATION_FOR_SYSTEM_RS4 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\location";
        /// <summary>
        /// Its data goes through value.ToString() and a case-insensitive Enum.TryParse, so string
        /// data "deny" or DWORD data 3 both become LocationPermission.Deny.
        /// </summary>
        static string REGVAL_LOCATION_FOR_SYSTEM_RS4 = "Value";

        /// <summary>
        /// Consulted only when the RS4 HKLM key gives no parsable value.
        /// </summary>
        public static string REGKEY_LOCATION_FOR_SYSTEM_RS3 = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Sensor\Overrides\{BFA794E4-F964-4FDB-90F6-51056BFE4B44}";
        /// <summary>
        /// Read as a DWORD. 0 maps to Deny and 1 maps to Allow; any other number, or data of a
        /// non-integer type, leaves the system slot null and logs a warning.
        /// </summary>
        static string REGVAL_LOCATION_FOR_SYSTEM_RS3 = "SensorPermissionState";
        #endregion


        #region location permission for current user, windows 10 RS4
        // Allow permission of location, Deny permission of location
        // the value is available just after setting once, default value:"value" not defined yet
        // allow for user, users need to allow again for another user
        public static string REGKEY_LOCATION_FOR_CURRENT_USER_RS4 = @"Software\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\location";
        /// <summary>
        /// Parsed the same way as the HKLM RS4 value, but a missing value here is logged instead of
        /// passing silently.
        /// </summary>
        static string REGVAL_LOCATION_FOR_CURRENT_USER_RS4 = "Value";

        /// <summary>
        /// Fallback for the per-user slot; unlike the HKLM RS3 key, its value is parsed as an enum
        /// name or number, not mapped from 0/1.
        /// </summary>
        public static string REGKEY_LOCATION_FOR_CURRENT_USER_RS3 = @"Software\Microsoft\Windows\CurrentVersion\DeviceAccess\Global\{BFA794E4-F964-4FDB-90F6-51056BFE4B44}";
        static string REGVAL_LOCATION_FOR_CURRENT_USER_RS3 = "Value";
        #endregion


        #region location permission for EvritraCompanion, windows 10 RS4

        // location permission for EvritraCompanion
        public static string REGKEY_LOCATION_OF_COMPANION_RS4 = @"Software\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\location\E046963F.EvritraCompanion_k1h2ywk1493x8";
        /// <summary>
        /// Fills the third tuple slot; when it yields nothing, the RS3 path from
        /// LocationForCompanionRegKey_RS3 is tried.
        /// </summary>
        static string REGVAL_LOCATION_FOR_COMPANION_RS4 = "Value";

        // location permission for EvritraCompanionBeta
        public static string REGKEY_LOCATION_OF_COMPANION_BETA_RS4 = @"Software\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\location\E046963F.EvritraCompanionBeta_k1h2ywk1493x8";
        /// <summary>
        /// The beta package has no RS3 fallback, so its slot stays null when this key or value is
        /// absent or unparsable.
        /// </summary>
        static string REGVAL_LOCATION_FOR_COMPANION_BETA_RS4 = "Value";

        #endregion

        #region location permission for EvritraCompanion, windows 10 RS3
        // location permission for EvritraCompanion

        // "Software\Microsoft\Windows\CurrentVersion\DeviceAccess\Global\{BFA794E4-F964-4FDB-90F6-51056BFE4B44}\packageSid_<EvritraCompanion sid>"
        // value of "Software\Microsoft\SecurityManager\CapAuthz\ApplicationsEx\Applications\EvritraCompanion.exe_<hash>_<arch>_x64\PackageSID"
        public static string REGKEY_PRE_FOR_LOCATION_OF_COMPANION_RS3 = @"Software\Microsoft\Windows\CurrentVersion\DeviceAccess\";
        public static string REGKEY_SUF_FOR_LOCATION_OF_COMPANION_RS3 = @"\{BFA794E4-F964-4FDB-90F6-51056BFE4B44}";
        /// <summary>
        /// Computed on every access, so each read repeats the HKLM lookup in
        /// GetCompanionPackageSSID; for a SID "X" the path is the prefix, then "X", then the
        /// suffix, giving ...\DeviceAccess\X\{...}.
        /// </summary>
        public static string LocationForCompanionRegKey_RS3 => $"{REGKEY_PRE_FOR_LOCATION_OF_COMPANION_RS3}{GetCompanionPackageSSID()}{REGKEY_SUF_FOR_LOCATION_OF_COMPANION_RS3}";

        static string REGVAL_LOCATION_FOR_COMPANION_RS3 = "Value";

        /// <summary>
        /// Returns string.Empty when the ApplicationsEx key or a matching subkey is absent. Returns
        /// null when the matching subkey lacks a PackageSid value or holds a non-string one,
        /// because "as string" yields null in those cases.
        /// </summary>
        static private string GetCompanionPackageSSID()
        {
            var packageSsid = string.Empty;
            // RegistryView.Default follows the process bitness, unlike the explicit Registry64 and
            // Registry32 views used in GetDetailedLocationPermission.
            var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
            if (key == null) return packageSsid;

            // get the SSID of EvritraCompanion.exe's package
            var secMgrKey = key.OpenSubKey(REGKEY_PRE_FOR_PACKAGE_SSID, false);
            if (secMgrKey != null)
            {
                // "SID" of package "E046963F.EvritraCompanion_4.9.51.20_x64__k1h2ywk1493x8", equals to value of
                // Applications\EvritraCompanion.exe_8cbe89db24dffb9d37abe6637e1c9ccba7f1c2ec_x86_x64\PackageSID
                // there are some folder names starting with E046963F.EvritraCompanion, some of them are deleted, so use FirstOrDefalut.
                string packageKeyName = secMgrKey.GetSubKeyNames().FirstOrDefault(x => x.StartsWith("E046963F.EvritraCompanion") && x.EndsWith("k1h2ywk1493x8"));
                // Needed because FirstOrDefault returns null when no subkey name has both the
                // prefix and the suffix.
                if (!string.IsNullOrEmpty(packageKeyName))
                {
                    var packageKey = secMgrKey.OpenSubKey(packageKeyName);
                    if (packageKey != null)
                    {
                        packageSsid = packageKey.GetValue(REGVAL_FOR_PACKAGE_SSID) as string;
                        // Each opened subkey is closed here, and secMgrKey is closed only after
                        // its child.
                        packageKey.Close();
                    }
                }
                secMgrKey.Close();
            }

            return packageSsid;
        }

        #endregion

        #region start registry monitor
        /// <summary>
        /// hHive is a raw predefined-key handle value such as PInvokeHelper.HKEY_CURRENT_USER, and
        /// path is relative to it. samDesired is OR-ed with Notify, so callers pass only extra
        /// access bits, such as a WOW64 view flag. The method returns at once and starts a
        /// foreground thread, which can keep the process alive until exitEvent is set. action runs
        /// on that thread, and the caller keeps ownership of exitEvent.
        /// </summary>
        public static void StartRegistryMonitor(uint hHive, string path, int samDesired, WaitHandle exitEvent, Action action)
        {
            new Thread(() =>
            {
                // Set after a failed open or a failed registration. The next successful
                // registration then calls action once, so that changes made while nothing was
                // watching are still reported.
                bool lastFailed = false;    // for monitor failed
                WaitHandle[] waitHandles = new WaitHandle[2];
                AutoResetEvent autoResetEvent = new AutoResetEvent(false);

                // The exit handle has to stay at index 0. WaitAny returns the lowest index when
                // both handles are signaled, so a stop request wins over a pending change, and the
                // loop test also reads index 0.
                waitHandles[0] = exitEvent;
                waitHandles[1] = autoResetEvent;

                // WaitOne(0, true) polls without blocking. Each pass opens the key afresh,
                // registers one notification, waits, and closes the key in finally, because one
                // RegNotifyChangeKeyValue registration reports only a single change.
                while (!waitHandles[0].WaitOne(0, true))
                {
                    IntPtr hKey = IntPtr.Zero;

                    try
                    {
                        // open registry
                        var openResult = PInvokeHelper.RegOpenKeyEx(hHive, path, PInvokeHelper.RegOption.NonVolatile, PInvokeHelper.RegSAM.Notify | (PInvokeHelper.RegSAM)Enum.ToObject(typeof(PInvokeHelper.RegSAM), samDesired), ref hKey);

                        // A nonzero result is a Win32 error code, for example when the key does
                        // not exist yet; the else branch then retries every 5 seconds, without
                        // logging, until the open succeeds.
                        if (openResult == 0)
                        {
                            int result = -1;
                            // Covers subkey additions and deletions, attribute changes, value
                            // writes and security-descriptor changes on this key only, because
                            // watchSubtree is passed as false below.
                            var condition = PInvokeHelper.REG_NOTIFY_CHANGE_NAME |
                                            PInvokeHelper.REG_NOTIFY_CHANGE_ATTRIBUTES |
                                            PInvokeHelper.REG_NOTIFY_CHANGE_LAST_SET |
                                            PInvokeHelper.REG_NOTIFY_CHANGE_SECURITY;

                            if (openResult == 0)
                            {
                                // asynchronous notification
                                result = PInvokeHelper.RegNotifyChangeKeyValue(hKey, false, condition,
                                    autoResetEvent.SafeWaitHandle.DangerousGetHandle(), true);
                            }
                            // Zero means the registration succeeded. With asynchronous set to true
                            // the call returns at once and later signals autoResetEvent, which
                            // resets itself when WaitAny consumes it.
                            if (result == 0)
                            {
                                if (lastFailed)
                                {
                                    action();   // find some change during being not monitored
                                }
                                lastFailed = false;

                                // wait event and exit event. 
                                // if set exit event, exit; if notified, notify client
                                if (WaitHandle.WaitAny(waitHandles) != 0)
                                {
                                    // Runs synchronously on the monitor thread, so no new
                                    // notification is armed until it returns; an exception thrown
                                    // by it lands in the catch below, and the loop resumes after 5
                                    // seconds.
                                    action();
                                }
                                else
                                {
                                    // The finally still closes the key. With a manual-reset exit
                                    // handle, the loop test then sees it set and the thread ends.
                                    Logger.Log(Logger.LogSeverity.Info, @"Registry monitor asked to stop, {0}\{1}", hHive, path);
                                }
                            }
                            else
                            {
                                Logger.Log(Logger.LogSeverity.Info, @"RegNotifyChangeKeyValue result: {0}, {1}\{2}", result, hHive, path);
                                lastFailed = true;
                                // don't use AutoResetEvent.WaitOne(), because it can't interact by messages
                                Task.Delay(5000).Wait();
                            }
                        }
                        else
                        {
                            lastFailed = true;
                            Task.Delay(5000).Wait();
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(ex, @"Exception occured while monitoring registry, {0}\{1}", hHive, path);
                        // Every failure path sleeps 5 seconds before retrying, and that sleep does
                        // not watch exitEvent, so a stop request can take that long to be noticed.
                        Task.Delay(5000).Wait();
                    }
                    finally 
                    {
                        // close registry
                        if (hKey != IntPtr.Zero)
                        {
                            // ignore result
                            PInvokeHelper.RegCloseKey(hKey);
                        }
                    }
                }
                // Disposed only after the loop ends, because every iteration registers its
                // notification against this same event.
                autoResetEvent.Dispose();
                Logger.Log(Logger.LogSeverity.Info, @"Registry monitor closed, {0}\{1}", hHive, path);
            }).Start();
        }
        #endregion

        #region current condition
        /// <summary>
        /// The numeric values matter to Enum.TryParse: besides case-insensitive names, a numeric
        /// string such as "2" parses to Prompt.
        /// </summary>
        public enum LocationPermission
        {
            /// <summary>
            /// Allow
            /// </summary>
            Allow = 1,
            /// <summary>
            /// Prompt
            /// </summary>
            Prompt = 2,
            /// <summary>
            /// Deny
            /// </summary>
            Deny = 3
        }

        /// <summary>
        /// Returns (system, current user, companion, companion beta), and each item is null when
        /// its key or value is absent or unreadable. One try block covers all reads, so an
        /// exception logs its message and returns the slots filled so far; for example, a failure
        /// in the HKCU part still returns the HKLM result.
        /// </summary>
        public static Tuple<LocationPermission?, LocationPermission?, LocationPermission?, LocationPermission?> GetDetailedLocationPermission()
        {
            // Shared out target for every Enum.TryParse; its value is copied into a slot only when
            // the parse succeeds.
            LocationPermission permission;
            LocationPermission? systemRS4Permission = null;
            LocationPermission? currentUserRS4Permission = null;
            LocationPermission? companionRS4Permission = null;
            LocationPermission? companionBetaRS4Permission = null;

            try
            {
                // HKLM for local machine
                RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                // HKLM is opened with Registry64, which on 64-bit Windows reaches the native keys
                // even from a 32-bit process.
                if (baseKey != null)
                {
                    // RS4
                    RegistryKey key = baseKey.OpenSubKey(REGKEY_LOCATION_FOR_SYSTEM_RS4, false);
                    if (key != null)
                    {
                        // A missing value here leaves the system slot null without a log entry,
                        // unlike the HKCU reads below.
                        object value = key.GetValue(REGVAL_LOCATION_FOR_SYSTEM_RS4);
                        if (value != null)
                        {
                            if (Enum.TryParse(value.ToString(), true, out permission))
                            {
                                systemRS4Permission = permission;
                            }
                            else
                            {
                                Logger.Log(Logger.LogSeverity.Warning, @"Unexpect value {0} of HKLM\{1}\{2}!", value, key.Name, REGVAL_LOCATION_FOR_SYSTEM_RS4);
                            }
                        }
                        key.Close();
                    }
                    // RS3
                    if (!systemRS4Permission.HasValue)
                    {
                        // Reached when the RS4 key was absent, had no value or held an unparsable
                        // one; the RS3 result is stored in the same system slot.
                        key = baseKey.OpenSubKey(REGKEY_LOCATION_FOR_SYSTEM_RS3, false);
                        if (key != null)
                        {
                            // "as int?" gives null for non-DWORD data, which then takes the
                            // null-value warning below.
                            int? systemRS3Permission = key.GetValue(REGVAL_LOCATION_FOR_SYSTEM_RS3) as int?;
                            if (systemRS3Permission != null)
                            {
                                if (systemRS3Permission == 0)
                                {
                                    systemRS4Permission = LocationPermission.Deny;
                                }
                                else if (systemRS3Permission == 1)
                                {
                                    systemRS4Permission = LocationPermission.Allow;
                                }
                                else 
                                {
                                    Logger.Log(Logger.LogSeverity.Warning, @"Unexpect value {0} of HKLM\{1}\{2}!", systemRS3Permission, key.Name, REGVAL_LOCATION_FOR_SYSTEM_RS3);
                                }
                            }
                            else 
                            {
                                Logger.Log(Logger.LogSeverity.Warning, @"Unexpect null value of HKLM\{0}\{1}!", key.Name, REGVAL_LOCATION_FOR_SYSTEM_RS3);
                            }
                            key.Close();
                        }
                    }
                }
                else 
                {
                    Logger.Log(Logger.LogSeverity.Warning, @"Cannot open HKLM registry hive!");
                }


                // HKCU for current user
                baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
                // HKCU is opened with the 32-bit view, and every per-user read below, including
                // the companion and beta keys, goes through this one handle.
                if (baseKey != null)
                {
                    // RS4
                    RegistryKey key = baseKey.OpenSubKey(REGKEY_LOCATION_FOR_CURRENT_USER_RS4, false);
                    if (key != null)
                    {
                        object value = key.GetValue(REGVAL_LOCATION_FOR_CURRENT_USER_RS4);
                        if (value != null)
                        {
                            if (Enum.TryParse(value.ToString(), true, out permission))
                            {
                                currentUserRS4Permission = permission;
                            }
                            else
                            {
                                Logger.Log(Logger.LogSeverity.Warning, @"Unexpect value {0} of HKCU\{1}\{2}!", value, key.Name, REGVAL_LOCATION_FOR_CURRENT_USER_RS4);
                            }
                        }
                        else
                        {
                            Logger.Log(Logger.LogSeverity.Warning, @"Unexpect null value of HKCU\{0}\{1}!", key.Name, REGVAL_LOCATION_FOR_CURRENT_USER_RS4);
                        }
                        key.Close();
                    }
                    // RS3
                    if (!currentUserRS4Permission.HasValue)
                    {
                        // Fallback into the same per-user slot, parsed by enum name or number just
                        // like the RS4 value.
                        key = baseKey.OpenSubKey(REGKEY_LOCATION_FOR_CURRENT_USER_RS3, false);
                        if (key != null)
                        {
                            object value = key.GetValue(REGVAL_LOCATION_FOR_CURRENT_USER_RS3);
                            if (value != null)
                            {
                                if (Enum.TryParse(value.ToString(), true, out permission))
                                {
                                    currentUserRS4Permission = permission;
                                }
                                else
                                {
                                    Logger.Log(Logger.LogSeverity.Warning, @"Unexpect value {0} of HKCU\{1}\{2}!", value, key.Name, REGVAL_LOCATION_FOR_CURRENT_USER_RS3);
                                }
                            }
                            else
                            {
                                Logger.Log(Logger.LogSeverity.Warning, @"Unexpect null value of HKCU\{0}\{1}!", key.Name, REGVAL_LOCATION_FOR_CURRENT_USER_RS3);
                            }
                            key.Close();
                        }
                    }



                    // RS4
                    key = baseKey.OpenSubKey(REGKEY_LOCATION_OF_COMPANION_RS4, false);
                    if (key != null)
                    {
                        object value = key.GetValue(REGVAL_LOCATION_FOR_COMPANION_RS4);
                        if (value != null)
                        {
                            if (Enum.TryParse(value.ToString(), true, out permission))
                            {
                                companionRS4Permission = permission;
                            }
                            else
                            {
                                Logger.Log(Logger.LogSeverity.Warning, @"Unexpect value {0} of HKCU\{1}\{2}!", value, key.Name, REGVAL_LOCATION_FOR_COMPANION_RS4);
                            }
                        }
                        else
                        {
                            Logger.Log(Logger.LogSeverity.Warning, @"Unexpect null value of HKCU\{0}\{1}!", key.Name, REGVAL_LOCATION_FOR_COMPANION_RS4);
                        }
                        key.Close();
                    }
                    // RS3:
                    if (!companionRS4Permission.HasValue)
                    {
                        // Evaluating LocationForCompanionRegKey_RS3 opens HKLM to look up the
                        // package SID before this HKCU subkey is opened.
                        key = baseKey.OpenSubKey(LocationForCompanionRegKey_RS3, false);
                        if (key != null)
                        {
                            object value = key.GetValue(REGVAL_LOCATION_FOR_COMPANION_RS3);
                            if (value != null)
                            {
                                if (Enum.TryParse(value.ToString(), true, out permission))
                                {
                                    companionRS4Permission = permission;
                                }
                                else
                                {
                                    Logger.Log(Logger.LogSeverity.Warning, @"Unexpect value {0} of HKCU\{1}\{2}!", value, key.Name, REGVAL_LOCATION_FOR_COMPANION_RS3);
                                }
                            }
                            else
                            {
                                Logger.Log(Logger.LogSeverity.Warning, @"Unexpect null value of HKCU\{0}\{1}!", key.Name, REGVAL_LOCATION_FOR_COMPANION_RS3);
                            }
                            key.Close();
                        }
                    }


                    // RS4 beta
                    key = baseKey.OpenSubKey(REGKEY_LOCATION_OF_COMPANION_BETA_RS4, false);
                    // The beta slot is read on its own, whatever the companion result was.
                    if (key != null)
                    {
                        object value = key.GetValue(REGVAL_LOCATION_FOR_COMPANION_BETA_RS4);
                        if (value != null)
                        {
                            if (Enum.TryParse(value.ToString(), true, out permission))
                            {
                                companionBetaRS4Permission = permission;
                            }
                            else
                            {
                                Logger.Log(Logger.LogSeverity.Warning, @"Unexpect value {0} of HKCU\{1}\{2}!", value, key.Name, REGVAL_LOCATION_FOR_COMPANION_BETA_RS4);
                            }
                        }
                        else
                        {
                            Logger.Log(Logger.LogSeverity.Warning, @"Unexpect null value of HKCU\{0}\{1}!", key.Name, REGVAL_LOCATION_FOR_COMPANION_BETA_RS4);
                        }
                        key.Close();
                    }

                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "location permission:" + ex.Message);
            }

            // Item1 holds the HKLM result from RS4 or RS3, Item2 the current user, Item3 the
            // companion package and Item4 the beta package.
            return Tuple.Create(systemRS4Permission, currentUserRS4Permission, companionRS4Permission, companionBetaRS4Permission);
        }
        #endregion
    }

    /// <summary>
    /// Carries a before-and-after pair of GetDetailedLocationPermission results, and any comparison
    /// is left to the receiver. Both tuples are fixed at construction, since the setters are
    /// private.
    /// </summary>
    internal class LocationPermissionEventArgs : EventArgs
    {
        public LocationPermissionEventArgs(Tuple<LocationPermissionCheck.LocationPermission?, LocationPermissionCheck.LocationPermission?, LocationPermissionCheck.LocationPermission?, LocationPermissionCheck.LocationPermission?> oldPermission, Tuple<LocationPermissionCheck.LocationPermission?, LocationPermissionCheck.LocationPermission?, LocationPermissionCheck.LocationPermission?, LocationPermissionCheck.LocationPermission?> newPermission)
        {
            this.OldPermission = oldPermission;
            this.NewPermission = newPermission;
        }

        /// <summary>
        /// The item order matches GetDetailedLocationPermission, so Item3 here and Item3 in
        /// NewPermission both refer to the companion package.
        /// </summary>
        public Tuple<LocationPermissionCheck.LocationPermission?, LocationPermissionCheck.LocationPermission?, LocationPermissionCheck.LocationPermission?, LocationPermissionCheck.LocationPermission?> OldPermission
        {
            get;
            private set;
        }

        public Tuple<LocationPermissionCheck.LocationPermission?, LocationPermissionCheck.LocationPermission?, LocationPermissionCheck.LocationPermission?, LocationPermissionCheck.LocationPermission?> NewPermission
        {
            get;
            private set;
        }
    }
}
