// Stand-in for the maker's utility library: settings containers over the registry. A container is a registry
// key named by its full path ("HKEY_CURRENT_USER\Software\..."); LoadContainer gives null when the key is missing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;

namespace Evritra.Modern.Utilities.Services.Wrappers.Settings
{
    public interface IContainerSystem
    {
        IContainer LoadContainer(string path);
    }

    public interface IContainer
    {
        IContainerValue GetValue(string name);
        IEnumerable<IContainerValue> GetValues(bool includeEmpty);
        void SetValue(string name, string value);
        IContainer CreateSubContainer(string name, IDictionary<string, string> values);
    }

    public interface IContainerValue
    {
        string GetName();
        string GetValueAsString();
        int? GetValueAsInt();
    }

    public class RegistrySystem : IContainerSystem
    {
        public IContainer LoadContainer(string path)
        {
            var key = OpenKey(path);
            return key == null ? null : new RegistryContainer(path, key);
        }

        /// <summary>The key at a full path, writable where allowed; null when it is missing.</summary>
        public static RegistryKey OpenKey(string path)
        {
            var separator = path.IndexOf('\\');
            var hive = separator < 0 ? path : path.Substring(0, separator);
            var subKey = separator < 0 ? string.Empty : path.Substring(separator + 1).TrimEnd('\\');
            RegistryKey root;
            switch (hive.ToUpperInvariant())
            {
                case "HKEY_LOCAL_MACHINE": case "HKLM": root = Registry.LocalMachine; break;
                case "HKEY_CURRENT_USER": case "HKCU": root = Registry.CurrentUser; break;
                case "HKEY_CLASSES_ROOT": case "HKCR": root = Registry.ClassesRoot; break;
                case "HKEY_USERS": case "HKU": root = Registry.Users; break;
                default: throw new ArgumentException("Unknown registry hive in " + path);
            }
            if (subKey.Length == 0)
                return root;
            try
            {
                return root.OpenSubKey(subKey, true);
            }
            catch (UnauthorizedAccessException)
            {
                return root.OpenSubKey(subKey, false);
            }
            catch (System.Security.SecurityException)
            {
                return root.OpenSubKey(subKey, false);
            }
        }
    }

    internal class RegistryContainer : IContainer
    {
        private readonly string _path;
        private readonly RegistryKey _key;

        public RegistryContainer(string path, RegistryKey key)
        {
            _path = path;
            _key = key;
        }

        public IContainerValue GetValue(string name)
        {
            var value = _key.GetValue(name);
            return value == null ? null : new RegistryValue(name, value);
        }

        public IEnumerable<IContainerValue> GetValues(bool includeEmpty)
        {
            return _key.GetValueNames().Select(name => (IContainerValue)new RegistryValue(name, _key.GetValue(name)))
                .Where(v => includeEmpty || !string.IsNullOrEmpty(v.GetValueAsString())).ToList();
        }

        public void SetValue(string name, string value)
        {
            _key.SetValue(name, value ?? string.Empty, RegistryValueKind.String);
        }

        public IContainer CreateSubContainer(string name, IDictionary<string, string> values)
        {
            var sub = _key.CreateSubKey(name);
            foreach (var pair in values ?? new Dictionary<string, string>())
                sub.SetValue(pair.Key, pair.Value ?? string.Empty);
            return new RegistryContainer(_path.TrimEnd('\\') + "\\" + name, sub);
        }
    }

    internal class RegistryValue : IContainerValue
    {
        private readonly string _name;
        private readonly object _value;

        public RegistryValue(string name, object value)
        {
            _name = name;
            _value = value;
        }

        public string GetName() => _name;

        public string GetValueAsString() => Convert.ToString(_value, CultureInfo.InvariantCulture);

        public int? GetValueAsInt()
        {
            if (_value is int number)
                return number;
            return int.TryParse(GetValueAsString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsed) ? parsed : (int?)null;
        }
    }
}
