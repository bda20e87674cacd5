using Evritra.Modern.Utilities.Services.Wrappers.Settings;
using Microsoft.Win32;

namespace GenericMessagingPlugin.Utilities
{
    public static class RegistryWrapper
    {
        /// <summary>The key at a full path ("HKEY_CURRENT_USER\..."), made when asked; null when it is missing.</summary>
        public static RegistryKey LocateKey(string path, bool writable, bool create)
        {
            var key = RegistrySystem.OpenKey(path);
            if (key != null || !create)
                return key;
            var separator = path.IndexOf('\\');
            RegistrySystem.OpenKey(path.Substring(0, separator)).CreateSubKey(path.Substring(separator + 1))?.Close();
            return RegistrySystem.OpenKey(path);
        }
    }
}
