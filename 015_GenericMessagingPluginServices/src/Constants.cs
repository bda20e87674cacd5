namespace GenericMessagingPlugin
{
    public static class Constants
    {
        public const string PluginName = "GenericMessagingPlugin";
        public const string PluginVersion = "1.0.0.0";
        public const string PluginRegistryKey = @"HKEY_CURRENT_USER\Software\Evritra\ImController\PluginData";
        public const string MessagingRegistryKey = PluginRegistryKey + @"\" + PluginName;
    }
}
