namespace Evritra.Messaging.Desktop.Ui.Resources
{
    using System.Globalization;

    /// <summary>The UI's strings (Evritra.Messaging.Desktop.Ui.Resources.resx), which StringLoader reads.</summary>
    public class Evritra_Messaging_Desktop_Ui_Resources
    {
        public static CultureInfo Culture { get; set; }
    }
}
