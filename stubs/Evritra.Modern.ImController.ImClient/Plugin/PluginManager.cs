// Stand-in for the plug-in host's client SDK: the preferences a plug-in gives the host about its own lifetime.
namespace Evritra.Modern.ImController.ImClient.Plugin
{
    public class PluginManager
    {
        public enum PluginEventPreference
        {
            KeepAlive,
            KeepDead,
            AlwaysKeepPluginAlive,
            DisableHelperAppOnPluginFailure
        }

        private static readonly PluginManager _instance = new PluginManager();

        public static PluginManager GetInstance()
        {
            return _instance;
        }

        // The host stand-in keeps each plug-in it loads for the whole run: it needs neither the name nor the preference.
        public void Setup(string pluginName)
        {
        }

        public void SetEventPreference(PluginEventPreference preference)
        {
        }
    }
}
