/*
 * Wraps Win32 registry reads and writes for the plugin behind one shared instance. When a caller
 * passes Registry.CurrentUser, AddUserSID swaps the root for Registry.Users and prefixes the
 * subkey with the SID from UserInformationProvider, so the code reaches that user's hive. Most
 * methods catch and log their exceptions and report failure through a false, empty or zero result.
 * The two setters create missing key paths first through CreateSubKey.
 */
using System;
using Microsoft.Win32;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Utilities.Services.SystemContext.Shared;

namespace Evritra.Modern.Plugins.GamingUtilities
{
    class RegistryHelper
    {
        private static RegistryHelper g_instance = null;
        private static object g_lockObj = new object();

        /// <summary>
        /// Cached user details, loaded on first need and reloaded by RestUserSID.
        /// </summary>
        UserInformation mUserInfo = null;
        /// <summary>
        /// Marker that CreateSubKey searches for; the path segments after it are checked one at a
        /// time.
        /// </summary>
        string mFindStirng = @"Software\";
        /// <summary>
        /// Returns the user's profile folder plus \AppData\Local, for example
        /// C:\Users\name\AppData\Local. It returns "" when user information cannot be read.
        /// </summary>
        public string GetLocalAppFolder()
        {
            try
            {
                if (mUserInfo == null)
                {
                    mUserInfo = UserInformationProvider.Instance.GetUserInformation();
                }
                return mUserInfo.UserProfileFolder + @"\AppData\Local";
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Informational, "GetUserInformation faile\n", ex.Message);
            }
            return "";
        }

        public void SetFindString(string findstring)
        {
            mFindStirng = findstring;
        }

        public void RestUserSID()
        {
            mUserInfo = UserInformationProvider.Instance.GetUserInformation();
        }
        /// <summary>
        /// Only Registry.CurrentUser is rewritten: (CurrentUser, "Software\X") becomes (Users,
        /// "&lt;SID&gt;\Software\X"), and other roots pass through unchanged. An empty SID still
        /// switches the root to Users but leaves the subkey unprefixed.
        /// </summary>
        public void AddUserSID(ref RegistryKey root, ref string subkey)
        {
            //Get SID form UserContext.UserSID
            try
            {
                if (root == Registry.CurrentUser)
                {
                    root = Registry.Users;
                    if (mUserInfo == null)
                    {
                        mUserInfo = UserInformationProvider.Instance.GetUserInformation();
                    }
                    if (mUserInfo.SID != "")
                    {
                        subkey = mUserInfo.SID + @"\" + subkey;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Informational, "AddUserSID GetUserInformation faile\n", ex.Message);
            }
        }

        /// <summary>
        /// isSystemPlugin chooses whether CurrentUser is mapped to the user's hive. A missing key,
        /// a missing value or a non-string value all yield "".
        /// </summary>
        public string GetRegistryString(RegistryKey root, string subkey, string name, bool isSystemPlugin = true)
        {
            if (isSystemPlugin)
            {
                AddUserSID(ref root, ref subkey);
            }
            string Value = "";
            try
            {
                RegistryKey pKey = root.OpenSubKey(@subkey, false);
                if (pKey != null)
                {
                    Value = pKey.GetValue(name, "") as string ?? "";
                    pKey.Close();
                    root.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Informational, "Failed to GetRegistryString.{0} subkey {1} name {2}\n", ex.Message, subkey, name);
            }
            return Value;
        }

        /// <summary>
        /// A missing value makes the cast throw; the exception is logged, outValue stays 0 and the
        /// method returns false. A missing key also returns false with outValue 0.
        /// </summary>
        public bool GetRegistryInt(RegistryKey root, string subkey, string name, ref int outValue)
        {
            AddUserSID(ref root, ref subkey);
            try
            {
                outValue = 0;
                RegistryKey pKey = root.OpenSubKey(@subkey, true);
                if (pKey != null)
                {
                    outValue = (int)pKey.GetValue(name);
                    pKey.Close();
                    root.Close();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Informational, "Failed to GetRegistryInt.{0} subkey {1} name {2}\n", ex.Message, subkey, name);
            }
            return false;
        }

        /// <summary>
        /// Walks the path after mFindStirng one level at a time. At the first missing level it
        /// creates the whole subkey, and the registry creates any missing parents with it. A path
        /// without the marker is skipped. The subkey is used as given, with no CurrentUser mapping.
        /// </summary>
        public void CreateSubKey(RegistryKey root, string subkey)
        {
            try
            {
                int i = subkey.IndexOf(mFindStirng, StringComparison.CurrentCultureIgnoreCase);
                if (i < 0) return;

                // For "Software\A\B" (i = 0, marker length 9), allsubKey is "A\B" and rootPath is
                // "Software", the marker minus its trailing backslash. The loop then checks
                // "Software\A" and then "Software\A\B".
                string allsubKey = subkey.Substring(i + mFindStirng.Length);
                string rootPath = subkey.Substring(0, i + mFindStirng.Length - 1);
                string[] sArray = allsubKey.Split('\\');
                foreach (string tmp in sArray) { 
                    rootPath += @"\" + tmp;
                    RegistryKey pKey = root.OpenSubKey(rootPath, true);
                    if (pKey == null)
                    {
                        root.CreateSubKey(subkey)?.Close();
                        root.Close();
                    }
                    else
                    {
                        pKey.Close();
                        root.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Informational, "CreateSubKey.{0} subkey {1}\n", ex.Message, subkey);
            }
        }

        /// <summary>
        /// Maps CurrentUser itself, then checks, creates and writes. It returns true only when the
        /// value was written.
        /// </summary>
        public bool SetRegistryData(RegistryKey root, string subkey, string name, object value)
        {
            AddUserSID(ref root, ref subkey);
            if (!IsRegistryExist(root, subkey, name))
            {
                CreateSubKey(root, subkey);
            }
            try
            {
                RegistryKey pKey = root.OpenSubKey(@subkey, true);
                if (pKey != null)
                {
                    pKey.SetValue(name, value);
                    pKey.Close();
                    root.Close();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Informational, "Failed to set registry data.{0}\n", ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Works like SetRegistryData but leaves an existing value untouched and returns true for
        /// it, so a default can be seeded without overwriting a stored value.
        /// </summary>
        public bool SetRegistryIfNotExist(RegistryKey root, string subkey, string name, object value)
        {
            AddUserSID(ref root, ref subkey);
            if (!IsRegistryExist(root, subkey, name))
            {
                CreateSubKey(root, subkey);
            }
            else
            {
                return true;
            }
            try
            {
                RegistryKey pKey = root.OpenSubKey(@subkey, true);
                if (pKey != null)
                {
                    pKey.SetValue(name, value);
                    pKey.Close();
                    root.Close();
                    return true;
                }

            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Informational, "Failed to set registry data.{0}\n", ex.Message);
            }
            return false;
        }

        /// <summary>
        /// On success the opened writable key goes to the caller, who must close it; the root is
        /// not closed here.
        /// </summary>
        public bool GetSubKey(RegistryKey root, string subkey,ref RegistryKey outSubkey)
        {
            AddUserSID(ref root, ref subkey);
            try
            {
                outSubkey = root.OpenSubKey(@subkey, true);
                if (outSubkey != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Informational, "Failed to GetSubKey data.{0}\n", ex.Message);
            }
            return false;
        }
        

        /// <summary>
        /// Checks only that the key exists, not any value, and maps CurrentUser to the user's hive.
        /// </summary>
        public bool IsRegistryKeyExist(RegistryKey root, string subkey)
        {
            AddUserSID(ref root, ref subkey);
            try
            {
                Logger.Log(Logger.LogSeverity.Informational, "IsRegistryKeyExist.{0}\n", subkey);
                RegistryKey pKey = root.OpenSubKey(@subkey, false);
                if (pKey == null)
                {
                    Logger.Log(Logger.LogSeverity.Informational, "OpenSubKey:{0} not exist\n", subkey);
                    return false;
                }
                pKey.Close();
                root.Close();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Informational, "Failed to IsRegistryKeyExist data.{0}\n", ex.Message);
            }
            return false;
        }


        /// <summary>
        /// Does not map CurrentUser, so callers pass an already mapped root and subkey. A value
        /// counts as present when GetValue returns non-null, whatever its type.
        /// </summary>
        public bool IsRegistryExist(RegistryKey root, string subkey, string name)
        {
            try
            {
                RegistryKey pKey = root.OpenSubKey(@subkey, false);
                if (pKey == null)
                {
                    return false;
                }
                object value = pKey.GetValue(name);
                pKey.Close();
                root.Close();
                if (value != null)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Informational, "Failed to IsRegistryKeyExist data.{0}\n", ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Recursively creates each missing ancestor before the key itself: for "A\B\C" with only
        /// "A" present, it creates "A\B" and then "A\B\C". It does not map CurrentUser.
        /// </summary>
        public void CreateRegTree(RegistryKey root, string key)
        {
            RegistryKey rk = root.OpenSubKey(key, true);
            if (rk == null)
            {
                int index = key.LastIndexOf('\\');

                string upKey = key.Substring(0, index);

                CreateRegTree(root, upKey);

                root.CreateSubKey(key)?.Close();
                root.Close();
            }
            else
            {
                rk.Close();
                root.Close();
            }
        }

        /// <summary>
        /// Returns false without changing anything when the value is absent, so a second delete of
        /// the same value reports false.
        /// </summary>
        public bool DeleteRegValue(RegistryKey root, string subkey, string name, bool isSystemPlugin = true)
        {
            try
            {
                if (isSystemPlugin)
                {
                    AddUserSID(ref root, ref subkey);
                }

                if (!IsRegistryExist(root, subkey, name))
                {
                    return false;
                }

                RegistryKey rk = root.OpenSubKey(subkey, true);
                if (rk != null)
                {
                    rk.DeleteValue(name);
                    rk.Close();
                    root.Close();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Informational, "Failed to DeleteRegValue data.name is {0}.{1}\n", name, ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Same double-checked locking as MetricCollection: the lock is taken only while the
        /// instance is still null.
        /// </summary>
        public static RegistryHelper GetInstance()
        {
            if (g_instance == null)
            {
                lock (g_lockObj)
                {
                    if (g_instance == null)
                    {
                        g_instance = new RegistryHelper();
                    }
                }
            }
            return g_instance;
        }
    }
}
