namespace Evritra.Messaging.Desktop.Ui.Resources
{
    using System.Globalization;
    using System.Resources;

    /// <summary>The UI's strings (Evritra.Messaging.Desktop.Ui.Resources.resx).</summary>
    public class Evritra_Messaging_Desktop_Ui_Resources
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager => _resourceManager ?? (_resourceManager = new ResourceManager("Evritra.Messaging.Desktop.Ui.Resources.Evritra.Messaging.Desktop.Ui.Resources", typeof(Evritra_Messaging_Desktop_Ui_Resources).Assembly));

        public static CultureInfo Culture { get; set; }

        public static string ExpanderHeaderText => ResourceManager.GetString("ExpanderHeaderText", Culture);
    }
}
