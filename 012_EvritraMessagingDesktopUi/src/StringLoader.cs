/*
 * Wraps one ResourceManager over the UI assembly's resource set. The instance is created on the
 * first GetInstance call and reused after that, and GetString returns the resource entry for a
 * key.
 */
using System.Resources;

namespace Evritra.Messaging.Desktop.Ui
{
    public class StringLoader
    {
        private readonly ResourceManager _resourceManager;
        private static StringLoader _instance;

        private StringLoader()
        {
            _resourceManager = new ResourceManager("Evritra.Messaging.Desktop.Ui.Resources.Evritra.Messaging.Desktop.Ui.Resources", typeof(Resources.Evritra_Messaging_Desktop_Ui_Resources).Assembly);
        }

        public static StringLoader GetInstance()
        {
            // The null-coalescing assignment creates the instance only on the first call.
            return _instance ?? (_instance = new StringLoader());
        }
        public string GetString(string key)
        {
            return _resourceManager.GetString(key);
        }
    }
}
