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

        public string PluginName { get; private set; }

        public PluginEventPreference EventPreference { get; private set; }

        public void Setup(string pluginName)
        {
            PluginName = pluginName;
        }

        public void SetEventPreference(PluginEventPreference preference)
        {
            EventPreference = preference;
        }
    }
}
