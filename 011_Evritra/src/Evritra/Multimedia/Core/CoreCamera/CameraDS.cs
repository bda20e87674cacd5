/*
 * Wraps a native camera object in a lazily created singleton and adds a webcam consent check read
 * from the registry. GetPermission yields "allow", "deny" or an empty string. The privacy getter
 * and setter call the native object on "allow" or empty, and return -2 on "deny". Front and rear
 * names come from the runtime camera context when one exists, and otherwise from the first item
 * group of core info, filtered by key prefix and the native camera test. Property pages open on a
 * thread that tries a shared mutex without waiting, so overlapping requests are only traced.
 */
using System;
using System.Threading;
using Microsoft.Win32;
using Windows.Devices.Enumeration;
using Evritra.Multimedia.Native.Dispatch;
using Evritra.Multimedia.Core.Trace;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Multimedia.Core.CoreCamera
{
    public sealed class CameraDS
    {
        // rs4 privacy
        private static string REGKEY_WEBCAM_FOR_SYSTEM_RS4 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\webcam";
        /// <summary>
        /// The same value name is read under the machine key and under both user keys, and its text
        /// is compared against "allow" after lowercasing.
        /// </summary>
        private static string REGVAL_WEBCAM_FOR_SYSTEM_RS4 = @"Value";
        /// <summary>
        /// This is the same relative path as the machine key, but GetPermission opens it under the
        /// current user hive, so machine and user consent are checked as two separate levels.
        /// </summary>
        private static string REGKEY_WEBCAM_FOR_CURRENT_USER_RS4 = @"Software\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\webcam";
        private static string REGVAL_WEBCAM_FOR_CURRENT_USER_RS4 = @"Value";
        // rs3 privacy
        private static string REGKEY_WEBCAM_FOR_CURRENT_USER_RS3 = @"Software\Microsoft\Windows\CurrentVersion\DeviceAccess\Global\{E5323777-F976-4f5b-9B55-B94699C46E44}";
        /// <summary>
        /// Read only when neither RS4 lookup produced a result, that is, when a key or value was
        /// missing.
        /// </summary>
        private static string REGVAL_WEBCAM_FOR_CURRENT_USER_RS3 = @"Value";

        /// <summary>
        /// Created once in the constructor and shared by every instance method; the property page
        /// thread builds its own NativeCamera instead.
        /// </summary>
        private NativeCamera _nc;

        /// <summary>
        /// Returns "allow", "deny", or an empty string when no consent value could be read. The
        /// machine RS4 value gates the user one: any machine value other than allow gives deny
        /// without reading the user key, and a machine allow defers to the user RS4 value. Example:
        /// machine "Allow" and user "Deny" lowercase to allow and deny, giving "deny". A missing
        /// machine value leaves the result empty.
        /// </summary>
        private string GetPermission()
        {
            //RS4, get system first, if system is no, then get current user(32bit as an exception)
            string strPermission = String.Empty;
            // The 64-bit view is forced so that a 32-bit process reads the real machine consent
            // key rather than the WOW64 redirected view.
            RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            if (key != null)
            {
                RegistryKey subKey = key.OpenSubKey(REGKEY_WEBCAM_FOR_SYSTEM_RS4, false);
                if (subKey != null)
                {
                    object retValue = subKey.GetValue(REGVAL_WEBCAM_FOR_SYSTEM_RS4);
                    if (retValue != null)
                    {
                        // Lowercasing makes "Allow" and "ALLOW" both pass, and any other text, not
                        // only "deny", counts as deny.
                        if (retValue.ToString().ToLower() == "allow")
                        {
                            // The user consent is read only after the machine value allows, using
                            // the 32-bit view of the current user hive.
                            key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
                            if (key != null)
                            {
                                subKey = key.OpenSubKey(REGKEY_WEBCAM_FOR_CURRENT_USER_RS4, false);
                                if (subKey != null)
                                {
                                    retValue = subKey.GetValue(REGVAL_WEBCAM_FOR_CURRENT_USER_RS4);
                                    if (retValue != null)
                                    {
                                        if (retValue.ToString().ToLower() == "allow")
                                        {
                                            strPermission = "allow";
                                        }
                                        else
                                        {
                                            strPermission = "deny";
                                        }
                                    }
                                    else
                                    {
                                        // A missing user value leaves the result empty, so the RS3
                                        // lookup below runs next.
                                        Logger.Log(Logger.LogSeverity.Always, "can't find RS4 user reg value!");
                                    }
                                }
                                else
                                {
                                    Logger.Log(Logger.LogSeverity.Always, "can't find RS4 user reg directory!");
                                }
                            }

                        }
                        else
                        {
                            // Because the result is no longer empty, the RS3 lookup below is
                            // skipped and deny stands.
                            strPermission = "deny";
                        }
                    }
                    else
                    {
                        Logger.Log(Logger.LogSeverity.Always, "can't find RS4 system reg value!");
                    }
                    if (subKey != null)
                    {
                        subKey.Close();
                    }
                }
                else
                {
                    Logger.Log(Logger.LogSeverity.Always, "can't find RS4 system reg directory!");
                }
                key.Close();
            }

            //one situation for RS4 no permission: 32bit process accessed Camera RT on 64bit system.
            //it may hardly happen in reality, we still check others when RS4 permission cannot be got from registry.

            //RS3, get current user
            if (strPermission == String.Empty)
            {
                // Reached only when the result is still empty. Example: the machine key is absent,
                // or the machine key allows but the user value is absent.
                key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
                if (key != null)
                {
                    RegistryKey subKey = key.OpenSubKey(REGKEY_WEBCAM_FOR_CURRENT_USER_RS3, false);
                    if (subKey != null)
                    {
                        object retValue = subKey.GetValue(REGVAL_WEBCAM_FOR_CURRENT_USER_RS3);
                        if (retValue != null)
                        {
                            if (retValue.ToString().ToLower() == "allow")
                            {
                                strPermission = "allow";
                            }
                            else
                            {
                                strPermission = "deny";
                            }
                        }
                        else
                        {
                            Logger.Log(Logger.LogSeverity.Always, "can't find RS3 user reg value!");
                        }
                        key.Close();
                    }
                    else
                    {
                        Logger.Log(Logger.LogSeverity.Always, "can't find RS3 user reg directory!");
                    }
                    key.Close();
                }
            }

            // Callers treat the empty string, meaning unknown, the same as allow.
            return strPermission;
        }

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode runs the private constructor once, on first access,
        /// even when several threads read Instance together.
        /// </summary>
        public static CameraDS Instance
        {
            get { return lazy.Value; }
        }
        private static readonly Lazy<CameraDS> lazy =
            new Lazy<CameraDS>(() => new CameraDS());

        /// <summary>
        /// new Mutex() creates the mutex unowned, so the first property page thread can acquire it.
        /// </summary>
        private CameraDS()
        {
            LaunchCameraPropertiesMutex = new Mutex();
            _nc = new NativeCamera();
        }

        /// <summary>
        /// Prefers the runtime context for the front location. Otherwise it scans ci.Items[0].Item
        /// in order and returns the value of the first entry whose key starts with "Front" and
        /// whose value the native object accepts as a camera. Example: entries (Rear1, A) and
        /// (Front1, B) give B if B passes IsCamera. The literal "NULL" means no match.
        /// </summary>
        public string GetFrontInternalCameraName()
        {
            CameraRT rt = new CameraRT();
            var context = rt.GetCameraContext(CameraRuntimeDefs.Location["front"]);
            if (context != null)
            {
                return context.FriendlyName;
            }
            else
            {
                var ci = CoreInfoSingleton.Instance.GetCoreInfo();
                string s = "NULL";
                for (int i = 0; ci != null && i < ci.Items[0].Item.Count; i++)
                {
                    if (ci.Items[0].Item[i].Key.StartsWith("Front") && _nc.IsCamera(ci.Items[0].Item[i].Value))
                    {
                        s = ci.Items[0].Item[i].Value;
                        TraceCore.Verbose("Front camera = " + s);
                        break;
                    }
                }
                return s;
            }
        }

        /// <summary>
        /// Same search as the front lookup, using the "Rear" prefix. A null core info result also
        /// yields the literal "NULL".
        /// </summary>
        public string GetRearInternalCameraName()
        {
            CameraRT rt = new CameraRT();
            var context = rt.GetCameraContext(CameraRuntimeDefs.Location["rear"]);
            if (context != null)
            {
                return context.FriendlyName;
            }
            else
            {
                var ci = CoreInfoSingleton.Instance.GetCoreInfo();
                string s = "NULL";
                if (ci != null)
                {
                    for (int i = 0; i < ci.Items[0].Item.Count; i++)
                    {
                        if (ci.Items[0].Item[i].Key.StartsWith("Rear") && _nc.IsCamera(ci.Items[0].Item[i].Value))
                        {
                            s = ci.Items[0].Item[i].Value;
                            TraceCore.Verbose("Rear camera = " + s);
                            break;
                        }
                    }
                }
                return s;
            }
        }

        /// <summary>
        /// These three methods pass the friendly name straight to the shared native object, without
        /// the consent check that the privacy methods apply.
        /// </summary>
        public bool IsCamera(string friendlyName)
        {
            return _nc.IsCamera(friendlyName);
        }
        public string GetCameraProvider(string friendlyName)
        {
            return _nc.GetCameraProvider(friendlyName);
        }

        public string GetCameraHardwareId(string friendlyName)
        {
            return _nc.GetCameraHardwareId(friendlyName);
        }

        /// <summary>
        /// Reads consent on every call. On allow or unknown it returns the native setter's result;
        /// on deny it returns -2 without calling the device.
        /// </summary>
        public int SetCameraPrivacy(string friendlyName, int state)
        {
            string strPermission = this.GetPermission();
            Logger.Log(Logger.LogSeverity.Always, string.Format("Get Camera Permssion: {0}", strPermission));
            if (strPermission == "allow" || strPermission == string.Empty)
            {
                return _nc.SetPrivacy(friendlyName, state);
            }
            else
            {
                return -2;
            }
        }

        /// <summary>
        /// ret starts at -1 and is passed by ref, so it stays -1 if the native getter never writes
        /// it. Deny gives -2. Since GetPermission returns only allow, deny or empty, the two
        /// branches cover every result.
        /// </summary>
        public int GetCameraPrivacy(string friendlyName)
        {
            int ret = -1;
            string strPermission = this.GetPermission();

            Logger.Log(Logger.LogSeverity.Always, string.Format("Get Camera Permssion: {0}", strPermission));

            if (strPermission == "allow" || strPermission == string.Empty)
            {
                _nc.GetPrivacy(friendlyName, ref ret);
            }
            else if (strPermission == "deny")
            {
                ret = -2;
            }
            return ret;
        }

        /// <summary>
        /// The native camera layer has no flash control, so, like GetCameraFlash, this answers -1.
        /// </summary>
        public int SetCameraFlash(string friendlyName, int state)
        {
            return -1;
        }

        public int GetCameraFlash(string friendlyName)
        {
            return -1;
        }

        /// <summary>
        /// Shared by all property page threads. If it is set to null, those threads only trace and
        /// return.
        /// </summary>
        public Mutex LaunchCameraPropertiesMutex { get; set; }
        /// <summary>
        /// Returns 0 as soon as the thread starts, so the result says nothing about whether pages
        /// opened; completion is signalled by the message the thread sends.
        /// </summary>
        public int LaunchPropertyPages(string friendlyName, Panel location)
        {
            Thread thread = new Thread(() => LaunchPropertyThreadFunction(friendlyName, this, location));
            // The apartment state has to be set before Start, because it cannot be changed once
            // the thread is running.
            thread.SetApartmentState(ApartmentState.MTA);
            thread.Start();
            return 0;
        }

        static void LaunchPropertyThreadFunction(string fname, CameraDS context, Panel location)
        {
            TraceCore.Verbose("Entry (fname = " + fname + ")");
            if (context.LaunchCameraPropertiesMutex != null)
            {
                // WaitOne(0) tries the mutex without blocking, so a request made while another
                // thread holds it is dropped with a trace line instead of waiting its turn.
                if (context.LaunchCameraPropertiesMutex.WaitOne(0))
                {
                    var device = new NativeCamera();
                    device.LaunchProperty(fname);
                    // A Mutex belongs to the thread that acquired it, so it is released here on
                    // the same thread, after LaunchProperty returns.
                    context.LaunchCameraPropertiesMutex.ReleaseMutex();
                    // The done message goes out only after the release. Any location other than
                    // Front or Back sends nothing.
                    switch (location)
                    {
                        case Panel.Front:
                            CoreCommon.Instance.SendDataToRainbowCamera("EVENT-CAMERAPROP-FRONT-DONE");
                            break;
                        case Panel.Back:
                            CoreCommon.Instance.SendDataToRainbowCamera("EVENT-CAMERAPROP-REAR-DONE");
                            break;
                    }
                }
                else
                {
                    TraceCore.Verbose("Another instance is already opened.");
                }
            }
            else
            {
                TraceCore.Verbose("Mutex is null.");
            }
        }
    }
}
