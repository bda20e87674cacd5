using Microsoft.Win32;

namespace GenericMessagingPlugin.Shared.SLRecs
{
    /// <summary>The recommendations pop-up's page to open, kept in the registry (SLRecsConstants.PageNumberRegPath).</summary>
    public class SLRecsRegistry
    {
        private static readonly string KeyPath = global::SLRecs.SLRecsConstants.PageNumberRegPath.Substring(global::SLRecs.SLRecsConstants.PageNumberRegPath.IndexOf('\\') + 1);
        private static readonly string ValueName = global::SLRecs.SLRecsConstants.PageNumberRegValueName;
        private static readonly SLRecsRegistry _instance = new SLRecsRegistry();

        public static SLRecsRegistry GetInstance()
        {
            return _instance;
        }

        public string GetPageToLoad()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(KeyPath))
                return key?.GetValue(ValueName) as string;
        }

        public void SetPageToLoad(string page)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(KeyPath))
                key.SetValue(ValueName, page ?? string.Empty);
        }
    }
}
