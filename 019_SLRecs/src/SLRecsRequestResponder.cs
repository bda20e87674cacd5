namespace SLRecs
{
    using System;
    using System.Linq;
    using System.Web;
    using GenericMessagingPlugin.Shared.SLRecs;
    using Evritra.Modern.Utilities.Services.Logging;

    /// <summary>
    /// Answers the recommendations UI status requests, "param?choice=...&amp;userchoice=...&amp;startPage=...": a choice
    /// goes to SLRecsNotificationResponder, a start page is kept for the pop-up. The answer gives whether the
    /// pop-up is showing (asked from the display through UIDispayedHandle) and the offer's reported status.
    /// </summary>
    public class SLRecsRequestResponder
    {
        public delegate bool? UIDisplayedHandler();

        private static readonly SLRecsRequestResponder _instance = new SLRecsRequestResponder();

        public event UIDisplayedHandler UIDispayedHandle;

        public static SLRecsRequestResponder GetInstance()
        {
            return _instance;
        }

        public string HandleRequest(string parameter)
        {
            var query = parameter ?? string.Empty;
            if (query.StartsWith(SLRecsConstants.ParamPrefix, StringComparison.OrdinalIgnoreCase))
                query = query.Substring(SLRecsConstants.ParamPrefix.Length);
            var values = HttpUtility.ParseQueryString(query);
            Logger.Log(Logger.LogSeverity.Info, "SLRecsRequestResponder: " + query);

            var startPage = values[SLRecsConstants.StartPage];
            if (!string.IsNullOrEmpty(startPage))
                SLRecsRegistry.GetInstance().SetPageToLoad(startPage);
            var choice = values[SLRecsConstants.Choice];
            if (!string.IsNullOrEmpty(choice))
                new SLRecsNotificationResponder().ReceiveNotification(choice, values[SLRecsConstants.UserChoice]);

            var handlers = UIDispayedHandle;
            var displayed = handlers == null ? (bool?)null : handlers.GetInvocationList().Cast<UIDisplayedHandler>().Any(h => h() == true);
            return "uiDisplayed=" + (displayed?.ToString().ToLowerInvariant() ?? "unknown")
                + "&shownPage=" + SLSApiAgent.Read("UIShownPage")
                + "&result=" + SLSApiAgent.Read("UIResult")
                + "&resultPage=" + SLSApiAgent.Read("UIResultPage")
                + "&closed=" + SLSApiAgent.Read("Closed");
        }
    }
}
