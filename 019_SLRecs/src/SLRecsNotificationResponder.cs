/*
 * Turns SLRecs notification messages into results reported through SLSApiAgent.
 * ReceiveNotification lowercases the choice and passes the userChoice to one handler per choice.
 * Each handler maps the userChoice to a UIResult, stores a page number in the shared
 * SLRecsSettingsAgent singleton, then calls SetUIShown or SetUIResult followed by Close. Handlers
 * for a terminal outcome (error, RTL error, finish, close, timeout) also clear
 * PluginLifetimeManager.HasSLRecsPopupInQueue and call DecrementManual. SetUIResult reads the page
 * back from the singleton, so the page must be stored before it is reported.
 */
namespace SLRecs
{
    using Evritra.Modern.Utilities.Services.Logging;
    using System.Collections.Generic;
    using System;
    using GenericMessagingPlugin.Shared;
    using SLSLib.Defines;

    public class SLRecsNotificationResponder
    {
        public void ReceiveNotification(string choice, string userChoice)
        {
            // Both values are checked before choice.ToLower runs, so a null choice is logged and
            // ignored instead of throwing; an empty userChoice is rejected here as well.
            if (string.IsNullOrEmpty(choice) || string.IsNullOrEmpty(userChoice))
            {
                Logger.Log(Logger.LogSeverity.Info, "Invalid notificationParam for SLRecs notification");
                return;
            }

            Logger.Log(Logger.LogSeverity.Info, "SLRecs notification received. Choice: " + choice);

            switch (choice.ToLower())
            {
                case SLRecsConstants.ContinueChoice:
                    this.OnOfferMessageContinue(userChoice);
                    break;
                case SLRecsConstants.DisplayedChoice:
                    this.OnOfferMessageDisplayed(userChoice);
                    break;
                case SLRecsConstants.CloseChoice:
                    this.OnOfferMessageClosed(userChoice);
                    break;
                case SLRecsConstants.FinishChoice:
                    this.OnOfferMessageFinished(userChoice);
                    break;
                case SLRecsConstants.ErrorChoice:
                    this.OnOfferMessageError(userChoice);
                    break;
                case SLRecsConstants.TimeOutChoice:
                    this.OnOfferMessageTimeOut(userChoice);
                    break;
                case SLRecsConstants.SystemErrorChoice:
                    this.OnOfferMessageSystemError(userChoice);
                    break;
                case SLRecsConstants.RTLErrorChoice:
                    this.OnOfferRTLError(userChoice);
                    break;
                // Choice values outside the eight known ones, for example 'uidismissedbyuser'
                // passed as the choice, are only logged.
                default:
                    Logger.Log(Logger.LogSeverity.Info, "Invalid notificationParam for SLRecs notification");
                    break;
            }
        }

        private void OnOfferRTLError(string userChoice)
        {
            Logger.Log(Logger.LogSeverity.Info, "OnOfferRTLError: " + userChoice);

            // The whole userChoice is mapped with no page suffix split off. The page reported is
            // whatever an earlier displayed, continue, close or timeout notification stored, or 1
            // if none has.
            if (!string.IsNullOrEmpty(userChoice))
            {
                SLSApiAgent.SetUIResult(this.GetOfferUIResult(userChoice), SLRecsSettingsAgent.GetInstance().CurrentPageNumber, "UI Display Error - unsupported UI language");
                SLSApiAgent.Close();

                PluginLifetimeManager.HasSLRecsPopupInQueue = false;
                PluginLifetimeManager.GetInstance().DecrementManual();
            }
        }

        private void OnOfferMessageTimeOut(string userChoice)
        {
            Logger.Log(Logger.LogSeverity.Info, "OnOfferMessageTimeOut: " + userChoice);

            if (!string.IsNullOrEmpty(userChoice))
            {
                // A userChoice such as 'uidismissedbytimeout.3' splits into the result name and
                // page 3. Without a '.', or with a non-numeric or negative suffix, the page falls
                // back to 1.
                var result = GetParamFromUserChoice(userChoice);

                uint pageNum;
                if (string.IsNullOrEmpty(result.Value) || !uint.TryParse(result.Value, out pageNum))
                {
                    pageNum = SLRecsConstants.DefaultPageNumber;
                }

                // Only the part before the dot is mapped, so the page suffix does not spoil the
                // match.
                var offerResult = this.GetOfferUIResult(result.Key);

                // Stored first because SetUIResult below reads the page back from the singleton.
                SLRecsSettingsAgent.GetInstance().CurrentPageNumber = pageNum;
                SLSApiAgent.SetUIResult(offerResult, SLRecsSettingsAgent.GetInstance().CurrentPageNumber, "TimeOut Occured");
                SLSApiAgent.Close();

                PluginLifetimeManager.HasSLRecsPopupInQueue = false;
                PluginLifetimeManager.GetInstance().DecrementManual();
            }
        }

        private void OnOfferMessageSystemError(string userChoice)
        {
            Logger.Log(Logger.LogSeverity.Info, "OnOfferMessageSystemError: " + userChoice);

            // Unlike the other failure handlers, this one leaves HasSLRecsPopupInQueue and the
            // manual lifetime count unchanged after closing.
            if (!string.IsNullOrEmpty(userChoice))
            {
                SLSApiAgent.SetUIResult(this.GetOfferUIResult(userChoice), SLRecsSettingsAgent.GetInstance().CurrentPageNumber, "Generic Messaging Terminated by System");

                SLSApiAgent.Close();
            }
        }

        private void OnOfferMessageError(string userChoice)
        {
            Logger.Log(Logger.LogSeverity.Info, "OnOfferMessageError: " + userChoice);

            if (!string.IsNullOrEmpty(userChoice))
            {
                SLSApiAgent.SetUIResult(this.GetOfferUIResult(userChoice), SLRecsSettingsAgent.GetInstance().CurrentPageNumber, "GenericMessagePlugin failed to show offer UI");
                SLSApiAgent.Close();

                PluginLifetimeManager.HasSLRecsPopupInQueue = false;
                PluginLifetimeManager.GetInstance().DecrementManual();
            }
        }

        private void OnOfferMessageDisplayed(string userChoice)
        {
            Logger.Log(Logger.LogSeverity.Info, "OnOfferMessageDisplayed: " + userChoice);

            if (!string.IsNullOrEmpty(userChoice))
            {
                // Only userChoice values starting with 'displayed', in any case, are accepted. For
                // example, 'displayed.2' stores and reports page 2, while 'displayed' alone
                // reports page 1.
                if (userChoice.StartsWith(SLRecsConstants.DisplayPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    var result = GetParamFromUserChoice(userChoice);

                    uint pageNum;
                    if (string.IsNullOrEmpty(result.Value) || !uint.TryParse(result.Value, out pageNum))
                    {
                        pageNum = SLRecsConstants.DefaultPageNumber;
                    }

                    SLRecsSettingsAgent.GetInstance().CurrentPageNumber = pageNum;

                    // SetUIShown reports only that the page was shown; the queue flag and lifetime
                    // count stay as they are.
                    SLSApiAgent.SetUIShown(SLRecsSettingsAgent.GetInstance().CurrentPageNumber);

                    SLSApiAgent.Close();
                }
                else
                {
                    Logger.Log(Logger.LogSeverity.Info, "OnOfferMessageDisplayed: Incorrect displayed choice parameter");
                }
            }
            else
            {
                Logger.Log(Logger.LogSeverity.Info, "OnOfferMessageDisplayed: Null or empty userChoice parameter");
            }
        }

        private void OnOfferMessageContinue(string userChoice)
        {
            Logger.Log(Logger.LogSeverity.Info, "OnOfferMessageContinue: " + userChoice);

            if (!string.IsNullOrEmpty(userChoice))
            {
                // The content of userChoice is not inspected here: any non-empty value moves the
                // stored page to 2.
                SLRecsSettingsAgent.GetInstance().CurrentPageNumber = 2;

                SLSApiAgent.SetUIShown(SLRecsSettingsAgent.GetInstance().CurrentPageNumber);

                SLSApiAgent.Close();
            }
            else
            {
                Logger.Log(Logger.LogSeverity.Info, "OnOfferMessageContinue: Null or empty userChoice parameter");
            }
        }

        private void OnOfferMessageFinished(string userChoice)
        {
            Logger.Log(Logger.LogSeverity.Info, "OnOfferMessageFinished: " + userChoice);

            if (!string.IsNullOrEmpty(userChoice))
            {
                // As in the error handlers, the whole userChoice goes to GetOfferUIResult. So
                // 'offeraccepted' gives OfferAccepted, but 'offeraccepted.2' matches no case and
                // gives None.
                SLSApiAgent.SetUIResult(this.GetOfferUIResult(userChoice), SLRecsSettingsAgent.GetInstance().CurrentPageNumber, "Offer UI closed.");
                SLSApiAgent.Close();

                PluginLifetimeManager.HasSLRecsPopupInQueue = false;
                PluginLifetimeManager.GetInstance().DecrementManual();
            }
            else
            {
                Logger.Log(Logger.LogSeverity.Info, "OnOfferMessageFinished with null or empty userChoice parameter");
            }
        }

        private void OnOfferMessageClosed(string userChoice)
        {
            Logger.Log(Logger.LogSeverity.Info, "OnOfferMessageClosed: " + userChoice);

            if (!string.IsNullOrEmpty(userChoice))
            {
                // Like timeout, close takes the page from the userChoice suffix; for example,
                // 'uidismissedbyuser.2' reports UIDismissedByUser on page 2.
                var result = GetParamFromUserChoice(userChoice);

                uint pageNum;
                if (string.IsNullOrEmpty(result.Value) || !uint.TryParse(result.Value, out pageNum))
                {
                    pageNum = SLRecsConstants.DefaultPageNumber;
                }

                                var offerResult = this.GetOfferUIResult(result.Key);

                SLRecsSettingsAgent.GetInstance().CurrentPageNumber = pageNum;

                SLSApiAgent.SetUIResult(offerResult, SLRecsSettingsAgent.GetInstance().CurrentPageNumber, "Offer UI closed.");

                SLSApiAgent.Close();

                PluginLifetimeManager.HasSLRecsPopupInQueue = false;
                PluginLifetimeManager.GetInstance().DecrementManual();
            }
            else
            {
                Logger.Log(Logger.LogSeverity.Info, "OnOfferMessageClosed with null or empty userChoice parameter");
            }
        }

        private UIResult GetOfferUIResult(string userChoice)
        {
            // None is both the initial value and the mapping for 'uidisplayerror', so an unknown
            // or empty name cannot be told apart from a display error in the reported result.
            UIResult result = UIResult.None;
            switch (userChoice.ToLower())
            {
                case SLRecsConstants.UIDisplayError:
                    result = UIResult.None;
                    break;
                case SLRecsConstants.OfferAccepted:
                    result = UIResult.OfferAccepted;
                    break;
                case SLRecsConstants.UIDimissedBySystem:
                    result = UIResult.UIDimissedBySystem;
                    break;
                case SLRecsConstants.UIDismissedByUser:
                    result = UIResult.UIDismissedByUser;
                    break;
                case SLRecsConstants.UIDismissedByTimeout:
                    result = UIResult.UIDismissedByTimeout;
                    break;
                case SLRecsConstants.OfferDeclined:
                    result = UIResult.OfferDeclined;
                    break;
            }

            Logger.Log(Logger.LogSeverity.Info, "Offer UI userChoice: " + userChoice + ", result:" + result.ToString());

            return result;
        }

        private KeyValuePair<string, string> GetParamFromUserChoice(string userChoice)
        {
            // The callers in this class check for empty input first, so this exception is not
            // reached from them.
            if (string.IsNullOrEmpty(userChoice))
            {
                throw new Exception("GetCurPageNumberFromUserChoice: userChoice is null or empty");
            }

            // Checking for '.' first guarantees the split yields at least two parts, so index 1
            // exists. With more dots, for example 'a.2.5', only 'a' and '2' are kept.
            if (userChoice.Contains("."))
            {
                var splitedChoices = userChoice.Split('.');

                return new KeyValuePair<string, string>(splitedChoices[0], splitedChoices[1]);
            }

            // No dot means no page: the empty Value makes callers fall back to page 1.
            return new KeyValuePair<string, string>(userChoice, "");
        }

    }
}
