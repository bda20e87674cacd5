/*
 * Turns a user's response to a gaming toast into an action through a chain of handlers built from
 * ResponsibilityChain links. Each link either handles the NotificationAction and returns a result
 * word (Learnmore, Turnon, Ignore, Close), or passes it to the link attached with Next. A chain
 * that ends without a match returns an empty string. NotificationID filters by toast ID, while the
 * other links match a choice= substring in the arguments. Learn more and Close responses write
 * suppression counts through ToastCondition so the same toast stops appearing.
 */
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Commands;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services.Logging;
using System;

namespace Evritra.Modern.Plugins.GamingToast
{
    /// <summary>
    /// Base link. The class does no forwarding itself, so each subclass's ProcessRequest must pass
    /// unhandled requests to _next on its own.
    /// </summary>
    public abstract class ResponsibilityChain<T>
    {
        /// <summary>
        /// Next link in the chain. Null marks the end, where a subclass returns string.Empty
        /// instead of forwarding.
        /// </summary>
        protected ResponsibilityChain<T> _next = null;
        /// <summary>
        /// Optional callback kept in the base class. Among the links here, only TurnOn sets it and
        /// calls it.
        /// </summary>
        protected Func<T, bool> func = null;
        /// <summary>
        /// Returns the link just attached rather than this, so a chain is built left to right as
        /// a.Next(b).Next(c). Keep a reference to the first link in order to process requests.
        /// </summary>
        public ResponsibilityChain<T> Next(ResponsibilityChain<T> next)
        {
            _next = next;
            return _next;
        }
        public abstract string ProcessRequest(T request);
    }

    public class NotificationID : ResponsibilityChain<NotificationAction>
    {
        public override string ProcessRequest(NotificationAction request)
        {
            // Gate link: the request goes on only if its ID matches one of the four network boost
            // or auto close IDs, compared case-insensitively.
            if (string.Equals(request.NotificationID, ContractConstants.Get.NotificationIDNetworkBoostOffAlarm, StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals(request.NotificationID, ContractConstants.Get.NotificationIDNetworkBoostTips, StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals(request.NotificationID, ContractConstants.Get.NotificationIDAutoCloseOffAlarm, StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals(request.NotificationID, ContractConstants.Get.NotificationIDAutoCloseTips, StringComparison.InvariantCultureIgnoreCase))
            {
                // A known ID with no next link also falls through to the empty result below.
                if (_next != null)
                {
                    return _next.ProcessRequest(request);
                }
            }
            else
            {
                Logger.Log(Logger.LogSeverity.Info, "NotificationID Unknown notification");
            }
            // An empty string means nothing handled the request, either because the ID was unknown
            // or because the chain ran out.
            return string.Empty;
        }
    }

    public class LearnMore : ResponsibilityChain<NotificationAction>
    {
        public override string ProcessRequest(NotificationAction request)
        {
            // Contains is an ordinal, case-sensitive substring test on the raw argument string, so
            // "choice=learnmore" would not match and would be passed on.
            if (request.NotificationArguments.Contains("choice=Learnmore"))
            {
                if (string.Equals(request.NotificationID, ContractConstants.Get.NotificationIDNetworkBoostOffAlarm, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Each known ID hands a feature-specific URI to the shell with the verb open,
                    // then marks that same toast as used up.
                    ProcessMgr.ShellExecute(IntPtr.Zero, "open", "evritra-vantage3:gaming-networkboost",
                        string.Empty, string.Empty, ProcessMgr.ShowCommands.SW_SHOWNORMAL);
                    // NoShowingOffAlarmToast sets the OffAlarm count to 3, the limit at which
                    // ToastCondition.GameNotifyToast refuses that toast.
                    ToastCondition.NoShowingOffAlarmToast("SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Toast\\NetworkBst");
                }
                else if (string.Equals(request.NotificationID, ContractConstants.Get.NotificationIDNetworkBoostTips, StringComparison.InvariantCultureIgnoreCase))
                {
                    ProcessMgr.ShellExecute(IntPtr.Zero, "open", "evritra-vantage3:gaming-networkboost",
                        string.Empty, string.Empty, ProcessMgr.ShowCommands.SW_SHOWNORMAL);
                    ToastCondition.NoShowingTipsToast("SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Toast\\NetworkBst");
                }
                else if (string.Equals(request.NotificationID, ContractConstants.Get.NotificationIDAutoCloseOffAlarm, StringComparison.InvariantCultureIgnoreCase))
                {
                    ProcessMgr.ShellExecute(IntPtr.Zero, "open", "evritra-vantage3:gaming-autoclose",
                        string.Empty, string.Empty, ProcessMgr.ShowCommands.SW_SHOWNORMAL);
                    ToastCondition.NoShowingOffAlarmToast("SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Toast\\AutoClose");
                }
                else if (string.Equals(request.NotificationID, ContractConstants.Get.NotificationIDAutoCloseTips, StringComparison.InvariantCultureIgnoreCase))
                {
                    ProcessMgr.ShellExecute(IntPtr.Zero, "open", "evritra-vantage3:gaming-autoclose",
                        string.Empty, string.Empty, ProcessMgr.ShowCommands.SW_SHOWNORMAL);
                    ToastCondition.NoShowingTipsToast("SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Toast\\AutoClose");
                }
                // Returned for any Learnmore choice, even if the ID matched none of the branches
                // above and nothing was launched.
                return "Learnmore";
            }
            else
            {
                if (_next != null)
                {
                    return _next.ProcessRequest(request);
                }
                return string.Empty;
            }
        }
    }

    public class TurnOn : ResponsibilityChain<NotificationAction>
    {
        public TurnOn(Func<NotificationAction, bool> fn)
        {
            // fn may be null, in which case ProcessRequest still reports Turnon without doing
            // anything.
            func = fn;
        }
        public override string ProcessRequest(NotificationAction request)
        {
            if (request.NotificationArguments.Contains("choice=Turnon"))
            {
                if (func != null)
                {
                    // The callback's bool result is ignored, so the link reports Turnon whether or
                    // not the callback succeeded.
                    func(request);
                }
                return "Turnon";
            }
            else
            {
                if (_next != null)
                {
                    return _next.ProcessRequest(request);
                }
                return string.Empty;
            }
        }
    }

    public class Ignore : ResponsibilityChain<NotificationAction>
    {
        public override string ProcessRequest(NotificationAction request)
        {
            if (request.NotificationArguments.Contains("choice=Ignore"))
            {
                // Ignore changes no registry data, so the toast stays eligible under
                // ToastCondition's count and time limits.
                return "Ignore";
            }
            else
            {
                if (_next != null)
                {
                    return _next.ProcessRequest(request);
                }
                return string.Empty;
            }
        }
    }
    public class Close : ResponsibilityChain<NotificationAction>
    {
        public override string ProcessRequest(NotificationAction request)
        {
            if (request.NotificationArguments.Contains("choice=Close"))
            {
                // Closing a tips toast suppresses it permanently. Closing an off alarm toast
                // leaves its count alone, so it can return after the waiting periods.
                if (string.Equals(request.NotificationID, ContractConstants.Get.NotificationIDNetworkBoostTips, StringComparison.InvariantCultureIgnoreCase))
                {
                    ToastCondition.NoShowingTipsToast("SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Toast\\NetworkBst");
                }
                else if (string.Equals(request.NotificationID, ContractConstants.Get.NotificationIDAutoCloseTips, StringComparison.InvariantCultureIgnoreCase))
                {
                    ToastCondition.NoShowingTipsToast("SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Toast\\AutoClose");
                }
                return "Close";
            }
            else
            {
                if (_next != null)
                {
                    return _next.ProcessRequest(request);
                }
                return string.Empty;
            }
        }
    }
}
