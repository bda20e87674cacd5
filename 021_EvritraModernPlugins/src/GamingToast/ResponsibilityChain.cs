/*
 * Dispatches a toast-notification action through a linked chain of handlers. Each handler either
 * acts on the action or forwards it to the next link. Callers assemble the chain with Next.
 * ProcessRequest returns a non-empty label when some link handled the action, or an empty string
 * when the action was rejected or fell off the end. The links that react to a click open an app
 * page through a protocol URI and write the toast's show counter in the current user's registry
 * through ToastCondition, which is what later stops that toast from being shown again.
 */
using Evritra.Modern.Plugins.GameBooster;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Utilities.Services;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Evritra.Modern.Plugins.GamingToast
{
    /// <summary>
    /// Base link of the chain. The empty string is reserved for "not handled", so callers can test
    /// the result against string.Empty.
    /// </summary>
    public abstract class ResponsibilityChain<T>
    {
        /// <summary>
        /// Following link, or null at the end of the chain; every subclass here checks for null
        /// before forwarding.
        /// </summary>
        protected ResponsibilityChain<T> _next;
        /// <summary>
        /// Optional callback for links that need one; among the links here only TurnOn sets and
        /// calls it.
        /// </summary>
        protected Func<T, bool> func;
        public abstract string ProcessRequest(T request);

        
        /// <summary>
        /// Returns the link just attached rather than this one, so a.Next(b).Next(c) builds a -&gt;
        /// b -&gt; c; calling it again on the same link replaces the earlier successor.
        /// </summary>
        public ResponsibilityChain<T> Next(ResponsibilityChain<T> next)
        {
            _next = next;
            return _next;
        }
    }

    public class NotificationID : ResponsibilityChain<CoreTypes.Contracts.Messaging.v2.Commands.NotificationAction>
    {
        public override string ProcessRequest(CoreTypes.Contracts.Messaging.v2.Commands.NotificationAction request)
        {           
            // Gatekeeper link: only the four known toast IDs, compared case-insensitively, are
            // forwarded. Any other ID is logged and yields empty, so later links never see it, and
            // a known ID with no successor also yields empty.
            if ((string.Equals(request.NotificationID, Contracts.GameCommon.ContractConstants.Get.NotificationIDNetworkBoostOffAlarm, StringComparison.InvariantCultureIgnoreCase)) ||
                (string.Equals(request.NotificationID, Contracts.GameCommon.ContractConstants.Get.NotificationIDNetworkBoostTips, StringComparison.InvariantCultureIgnoreCase)) ||
                (string.Equals(request.NotificationID, Contracts.GameCommon.ContractConstants.Get.NotificationIDAutoCloseOffAlarm, StringComparison.InvariantCultureIgnoreCase)) ||
                (string.Equals(request.NotificationID, Contracts.GameCommon.ContractConstants.Get.NotificationIDAutoCloseTips, StringComparison.InvariantCultureIgnoreCase)))
            {
                if (_next != null)
                    return _next.ProcessRequest(request);
            }
            else
            {
                Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Info, "NotificationID Unknown notification");
            }

            return string.Empty;
        }
    }

    // Learn More - open the matching app page and stop showing this toast
    public class LearnMore : ResponsibilityChain<CoreTypes.Contracts.Messaging.v2.Commands.NotificationAction>
    {
        public override string ProcessRequest(CoreTypes.Contracts.Messaging.v2.Commands.NotificationAction request)
        {
            // String.Contains is an ordinal, case-sensitive substring test, so
            // NotificationArguments must be non-null and "choice=learnmore" would not match.
            if (request.NotificationArguments.Contains("choice=Learnmore"))
            {
                if (string.Equals(request.NotificationID, Contracts.GameCommon.ContractConstants.Get.NotificationIDNetworkBoostOffAlarm, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Opens the feature's page, then writes OffAlarmTimes = 3 under the feature's
                    // key. ToastCondition.GameNotifyToast later reads 3, increments it to 4 and
                    // refuses to show that toast again.
                    ProcessMgr.ShellExecute(IntPtr.Zero, "open", @"evritra-vantage3:gaming-networkboost", "", "", ProcessMgr.ShowCommands.SW_SHOWNORMAL);
                    ToastCondition.NoShowingOffAlarmToast(@"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Toast\NetworkBst");
                }
                else if (string.Equals(request.NotificationID, Contracts.GameCommon.ContractConstants.Get.NotificationIDNetworkBoostTips, StringComparison.InvariantCultureIgnoreCase))
                {
                    ProcessMgr.ShellExecute(IntPtr.Zero, "open", @"evritra-vantage3:gaming-networkboost", "", "", ProcessMgr.ShowCommands.SW_SHOWNORMAL);
                    ToastCondition.NoShowingTipsToast(@"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Toast\NetworkBst");
                }

                else if (string.Equals(request.NotificationID, Contracts.GameCommon.ContractConstants.Get.NotificationIDAutoCloseOffAlarm, StringComparison.InvariantCultureIgnoreCase))
                {
                    ProcessMgr.ShellExecute(IntPtr.Zero, "open", @"evritra-vantage3:gaming-autoclose", "", "", ProcessMgr.ShowCommands.SW_SHOWNORMAL);
                    ToastCondition.NoShowingOffAlarmToast(@"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Toast\AutoClose");
                }
                else if (string.Equals(request.NotificationID, Contracts.GameCommon.ContractConstants.Get.NotificationIDAutoCloseTips, StringComparison.InvariantCultureIgnoreCase))
                {
                    ProcessMgr.ShellExecute(IntPtr.Zero, "open", @"evritra-vantage3:gaming-autoclose", "", "", ProcessMgr.ShowCommands.SW_SHOWNORMAL);
                    ToastCondition.NoShowingTipsToast(@"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Toast\AutoClose");
                }
                // "Learnmore" is returned even when the ID matched none of the four branches; in
                // that case no page is opened and no counter is written.
                return "Learnmore";
            }
            else
            {
                if (_next != null)
                    return _next.ProcessRequest(request);
            }
            return string.Empty;
        }
    }

    public class TurnOn : ResponsibilityChain<CoreTypes.Contracts.Messaging.v2.Commands.NotificationAction>
    {
        public TurnOn(Func<CoreTypes.Contracts.Messaging.v2.Commands.NotificationAction, bool> fn)
        {
            func = fn;
        }
        public override string ProcessRequest(CoreTypes.Contracts.Messaging.v2.Commands.NotificationAction request)
        {
            // The callback's bool result is ignored, and "Turnon" is returned whether or not a
            // callback was set.
            if (request.NotificationArguments.Contains("choice=Turnon"))
            {
                if (func != null)
                    func(request);
                return "Turnon";
            }
            else
            {
                if (_next != null)
                    return _next.ProcessRequest(request);
            }
            return string.Empty;
        }
    }

    public class Ignore : ResponsibilityChain<CoreTypes.Contracts.Messaging.v2.Commands.NotificationAction>
    {
        public override string ProcessRequest(CoreTypes.Contracts.Messaging.v2.Commands.NotificationAction request)
        {
            // Ignore has no side effects: the toast's counter and timestamps stay as they are, so
            // GameNotifyToast may show it again once its waiting periods pass.
            if (request.NotificationArguments.Contains("choice=Ignore"))
            {
                return "Ignore";
            }
            else
            {
                if (_next != null)
                    return _next.ProcessRequest(request);
            }
            return string.Empty;
        }
    }

    public class Close : ResponsibilityChain<CoreTypes.Contracts.Messaging.v2.Commands.NotificationAction>
    {
        public override string ProcessRequest(CoreTypes.Contracts.Messaging.v2.Commands.NotificationAction request)
        {
            if (request.NotificationArguments.Contains("choice=Close"))
            {
                // On Close only the two tips toasts are marked as exhausted; closing an off-alarm
                // toast writes nothing, yet "Close" is still returned.
                if (string.Equals(request.NotificationID, Contracts.GameCommon.ContractConstants.Get.NotificationIDNetworkBoostTips, StringComparison.InvariantCultureIgnoreCase))
                {
                    ToastCondition.NoShowingTipsToast(@"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Toast\NetworkBst");
                }
                else if (string.Equals(request.NotificationID, Contracts.GameCommon.ContractConstants.Get.NotificationIDAutoCloseTips, StringComparison.InvariantCultureIgnoreCase))
                {
                    ToastCondition.NoShowingTipsToast(@"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Toast\AutoClose");
                }
                return "Close";
            }
            else
            {
                if (_next != null)
                    return _next.ProcessRequest(request);
            }
            return string.Empty;
        }
    }
}
