namespace SLRecs
{
    using System.Globalization;
    using Evritra.Modern.Utilities.Services.Logging;
    using GenericMessagingPlugin.Utilities;
    using Microsoft.Win32;
    using SLSLib.Defines;

    /// <summary>
    /// Reports the recommendations offer's UI status (page shown, result) to the offer's owner. The status is kept
    /// under SLRecsConstants.PageNumberRegPath (values UIShownPage, UIResult, UIResultPage, UIResultDescription,
    /// Closed), where the owner and SLRecsRequestResponder read it.
    /// </summary>
    public static class SLSApiAgent
    {
        public static void SetUIShown(uint page)
        {
            Write(key =>
            {
                key.SetValue("UIShownPage", page.ToString(CultureInfo.InvariantCulture));
                key.SetValue("Closed", "0");
            });
        }

        public static void SetUIResult(UIResult result, uint page, string description)
        {
            Write(key =>
            {
                key.SetValue("UIResult", result.ToString());
                key.SetValue("UIResultPage", page.ToString(CultureInfo.InvariantCulture));
                key.SetValue("UIResultDescription", description ?? string.Empty);
            });
        }

        public static void Close()
        {
            Write(key => key.SetValue("Closed", "1"));
        }

        /// <summary>A status value; null when none was reported.</summary>
        public static string Read(string name)
        {
            using (var key = RegistryWrapper.LocateKey(SLRecsConstants.PageNumberRegPath, false, false))
                return key?.GetValue(name) as string;
        }

        private static void Write(System.Action<RegistryKey> write)
        {
            using (var key = RegistryWrapper.LocateKey(SLRecsConstants.PageNumberRegPath, true, true))
                write(key);
            Logger.Log(Logger.LogSeverity.Info, "SLSApiAgent: offer status " + Read("UIShownPage") + "/" + Read("UIResult") + "/" + Read("Closed"));
        }
    }
}
