using GenericMessagingPlugin.Utilities;

namespace GenericMessagingPlugin.Shared.SLRecs
{
    /// <summary>The recommendations pop-up's page to open, kept in the registry (SLRecsConstants.PageNumberRegPath).</summary>
    public class SLRecsRegistry
    {
        private static readonly string ValueName = global::SLRecs.SLRecsConstants.PageNumberRegValueName;
        private static readonly SLRecsRegistry _instance = new SLRecsRegistry();

        public static SLRecsRegistry GetInstance()
        {
            return _instance;
        }

        public string GetPageToLoad()
        {
            using (var key = RegistryWrapper.LocateKey(global::SLRecs.SLRecsConstants.PageNumberRegPath, false, false))
                return key?.GetValue(ValueName) as string;
        }

        public void SetPageToLoad(string page)
        {
            using (var key = RegistryWrapper.LocateKey(global::SLRecs.SLRecsConstants.PageNumberRegPath, true, true))
                key.SetValue(ValueName, page ?? string.Empty);
        }
    }
}
