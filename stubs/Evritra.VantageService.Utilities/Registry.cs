// Stand-in for the maker's service utility library: registry reads by full key path. The flag asks for the
// 64-bit view; Mono's registry has one view, so it changes nothing here.
using System.Collections.Generic;
using System.Linq;
using Evritra.Modern.Utilities.Services.Wrappers.Settings;

namespace Evritra.VantageService.Utilities.RegistryUtil
{
    public class RegistryHelper
    {
        /// <summary>The value as text; null when the key or the value is missing.</summary>
        public string QueryValue(string keyPath, string valueName, bool use64BitView)
        {
            return new RegistrySystem().LoadContainer(keyPath)?.GetValue(valueName)?.GetValueAsString();
        }

        public IEnumerable<string> QuerySubKeys(string keyPath, bool use64BitView)
        {
            var key = RegistrySystem.OpenKey(keyPath);
            return key == null ? Enumerable.Empty<string>() : key.GetSubKeyNames();
        }
    }
}
