/*
 * Decides whether a message may be shown by evaluating its two JSON-logic rule sets against local
 * state. Evaluate checks CommonRules first, then SmartMessageRules against a FilterDataSource
 * carrying the message's transaction history, first-run date, creation date and the transaction
 * agent. The static constructor registers five custom operators, and when rule JSON uses them the
 * logic processor calls the handlers below. Each handler reads its settings from args[0] and its
 * inputs from the data source by property name. Evaluate and every handler catch exceptions, log
 * them and return a failing result.
 */
namespace GenericMessagingPlugin.Services.Evaluation
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using GenericMessagingPlugin.Model;
    using GenericMessagingPlugin.Services.Evaluation.DataSource;
    using GenericMessagingPlugin.Services.Repositories.Transaction;
    using Evritra.Modern.CoreTypes.Contracts.SystemInformation;
    using Evritra.Modern.Utilities.Services.Logging;
    using Evritra.VantageService.Utilities.Jsonlogic;
    using Newtonsoft.Json.Linq;

    public static class RulesEvaluationAgent
    {
        /// <summary>
        /// Message creation dates must match this pattern exactly: 24-hour time with a literal T
        /// and no fractional seconds or offset. Any other shape fails the creation-proximity rule.
        /// </summary>
        private const string DateTimeFormat = @"yyyy-MM-ddTHH:mm:ss";

        // Format used for TimeSpan: https://msdn.microsoft.com/en-us/library/ee372286(v=vs.110).aspx
        // Applies .NET 4.0 and later versions, dd:hh:mm:ss -> hh[:mm[:ss[.ffffff]]]
        private const string TimeSpanFormat = @"d\:h\:mm\:ss";

        /// <summary>
        /// Runs before any static member is first used, so the operators are registered in the
        /// shared LogicOperators table before Evaluate creates a LogicProcessor. Rule JSON that
        /// names one of these operators is then routed to the matching handler.
        /// </summary>
        static RulesEvaluationAgent()
        {
            LogicOperators.AddOperator("HistoricalCondition.Repeat", OnHistoricalRepeatRule);
            LogicOperators.AddOperator("TimeBound.Repeat", OnTimeBoundRepeatRule);
            LogicOperators.AddOperator("TimeBound.MessageCreatedProximity", OnTimeBoundMsgCreateProximityRule);
            LogicOperators.AddOperator("TimeBound.MessageReceiveProximity", OnTimeBoundMsgReceiveProximityRule);
            LogicOperators.AddOperator("TimeBound.OOBEProximity", OnTimeBoundOOBEProximityRule);
        }

        /// <summary>
        /// Pairs the pass/fail outcome with the rule set that caused a failure. Reason stays
        /// Unknown both on a pass and when an exception ended evaluation.
        /// </summary>
        public struct RulesResult
        {
            public RulesResult(EvaluationResult result, ReasonType reason)
            {
                this.OverallResult = result;
                this.Reason = reason;
            }

            public EvaluationResult OverallResult { get; }

            public ReasonType Reason { get; }
        }

        public enum ReasonType
        {
            Unknown = 0,
            CommonRules,
            SmartMessageRules
        }

        /// <summary>
        /// Evaluates the rule sets in a fixed order and stops at the first set that is not truthy,
        /// so a CommonRules failure means SmartMessageRules never runs. A missing or blank rule set
        /// counts as passed.
        /// </summary>
        public static RulesResult Evaluate(Message message, MachineInformation machineInfo, IMessageTransactionAgent transactionAgent)
        {
            try
            {
                // The string forms are used only to test for emptiness and for logging; a null
                // token gives null and is treated as "no rules".
                var commonRules = message.CommonRules?.ToString();
                var smartMessageRules = message.SmartMessageRules?.ToString();

                Logger.Log(Logger.LogSeverity.Verbose, string.Format("CommonRules: {0}, SmartMessageRules: {1} for message: {2}", commonRules, smartMessageRules, message.Id));

                // Common rules get a FilterDataSource with no properties set here, so they run
                // without the message's history or dates.
                if (!string.IsNullOrWhiteSpace(commonRules) && !new LogicProcessor().Evaluate(message.CommonRules, new FilterDataSource()).IsTruthy())
                {
                    Logger.Log(Logger.LogSeverity.Verbose, $"commonRules not applicable for message: {message.Id}.");
                    return new RulesResult(EvaluationResult.Fail, ReasonType.CommonRules);
                }

                if (!string.IsNullOrWhiteSpace(smartMessageRules))
                {
                    // History is fetched only when there are smart rules, because only the
                    // operators used there read it.
                    IEnumerable<TransactionItem> history = transactionAgent.GetHistory(message.Id);
                    var fds = new FilterDataSource { MessageHistory = history, OobeDateTime = machineInfo.FirstRunDate, MessageCreateDate = message.DateCreated, TransactionAgent = transactionAgent };

                    // IsTruthy maps the JSON-logic result to a boolean, so a handler's false, or
                    // any other falsy value, fails the message.
                    if (!new LogicProcessor().Evaluate(message.SmartMessageRules, fds).IsTruthy())
                    {
                        Logger.Log(Logger.LogSeverity.Verbose, $"smartMessageRules not applicable for message: {message.Id}.");
                        return new RulesResult(EvaluationResult.Fail, ReasonType.SmartMessageRules);
                    }
                }

                // Reason is Unknown on a pass because no rule set failed.
                return new RulesResult(EvaluationResult.Pass, ReasonType.Unknown);
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, "Exception occurs while evaluate rules. ErrMsg: " + e.Message);
            }

            // Reached only after an exception, so any evaluation error fails the message.
            return new RulesResult(EvaluationResult.Fail, ReasonType.Unknown);
        }

        /// <summary>
        /// Reads the optional "DuplicateMessageList" array from the rule arguments. Entries that do
        /// not parse as GUIDs are skipped. A null token or missing array gives an empty list. If an
        /// exception occurs, it is logged and the ids gathered so far are returned.
        /// </summary>
        private static List<Guid> GetDuplicateMessageIds(JToken ruleToken)
        {
            var messageIds = new List<Guid>();

            try
            {
                var duplicateMsgs = ruleToken?.Value<JArray>("DuplicateMessageList")?.ToList();

                if (duplicateMsgs != null && duplicateMsgs.Any())
                {
                    foreach (var msg in duplicateMsgs)
                    {
                        if (Guid.TryParse(msg.ToString(), out var guid))
                        {
                            messageIds.Add(guid);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, "Exception while GetDuplicateMessageIds. ErrMsg: " + e.Message);
            }

            return messageIds;
        }

        /// <summary>
        /// Limits how often, and how closely spaced, a message is displayed. The limits apply first
        /// to each listed duplicate message and then to the message itself. Returning false blocks
        /// the message.
        /// </summary>
        private static object OnHistoricalRepeatRule(IJsonLogicProcessor processor, JToken[] args, object data)
        {
            try
            {
                var repeatNum = args[0].Value<string>("RepeatNumber");
                var daysBetweenRepeat = args[0].Value<string>("DaysBetweenRepeat");
                var duplicateMsgs = GetDuplicateMessageIds(args[0]);
                var historyList = (IEnumerable<TransactionItem>)data.GetValueByName("MessageHistory");

                Logger.Log(Logger.LogSeverity.Verbose, "OnHistoricalRepeatRule: repeatNum: " + repeatNum + ", daysBetweenRepeat: " + daysBetweenRepeat + ", duplicateMsgs: " + string.Join(",", duplicateMsgs));

                var transactionAgent = (IMessageTransactionAgent)data.GetValueByName("TransactionAgent");
                // The agent is needed only to load duplicate histories, so its absence matters
                // only when duplicates are listed.
                if (duplicateMsgs.Any() && transactionAgent == null)
                {
                    Logger.Log(Logger.LogSeverity.Error, $"OnHistoricalRepeatRule: Failed to get TransactionAgent");
                    return false;
                }

                var transactionList = new List<TransactionItem>();

                // Merges the history of every duplicate id into one list. The loop below filters
                // that list by id again.
                foreach (var msg in duplicateMsgs)
                {
                    transactionList.AddRange(transactionAgent.GetHistory(msg));
                }


                // A missing or non-numeric RepeatNumber becomes 0. A missing DaysBetweenRepeat
                // becomes 0, which disables the spacing checks for past displays.
                int.TryParse(repeatNum, out var repeatNumber);

                int.TryParse(daysBetweenRepeat, out var daysBetween);

                // A non-positive repeat count makes the whole rule, duplicate checks included,
                // pass.
                if (repeatNumber <= 0)
                {
                    Logger.Log(Logger.LogSeverity.Error, "OnHistoricalRepeatRule: Invalid repeatNum: " + repeatNum);
                    return true;
                }

                if (duplicateMsgs != null && duplicateMsgs.Any() && transactionList != null && transactionList.Any())
                {
                    foreach (var msg in duplicateMsgs)
                    {
                        var duplicatetransactions = transactionList.Where(h => h.Type == TransactionType.Displayed && h.MessageId == msg);

                        // Each duplicate is counted separately. With RepeatNumber 3, a duplicate
                        // already displayed 3 times blocks this message.
                        if (duplicatetransactions.Count() >= repeatNumber)
                        {
                            Logger.Log(Logger.LogSeverity.Verbose, $"OnHistoricalRepeatRule: The number of occurances of duplicate message: {msg} exceed the max repeat number");
                            return false;
                        }

                        // Uses the most recent display of the duplicate. With DaysBetweenRepeat 7
                        // and a display 2.5 days ago, 2.5 < 7 blocks the message.
                        var lastDuplicateDisplay = duplicatetransactions.OrderBy(d => d.Occurance).LastOrDefault();
                        if (lastDuplicateDisplay != null && (DateTime.Now - lastDuplicateDisplay.Occurance).TotalDays < daysBetween)
                        {
                            Logger.Log(Logger.LogSeverity.Verbose, $"OnHistoricalRepeatRule: The number of days of duplicate message: {msg} is less than days between repeats.");
                            return false;
                        }
                    }
                }

                // Null or empty history passes, but only after the duplicate checks above have
                // passed.
                if (historyList?.Any() != true)
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "OnHistoricalRepeatRule: No history for message.");

                    return true;
                }

                var displays = historyList.Where(h => h.Type == TransactionType.Displayed);

                // Same limit on the message's own displays. RepeatNumber 2 with two displays
                // fails, while one display goes on to the spacing check.
                if (displays.Count() >= repeatNumber)
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "EvaluateHistoricalRepeat: Exceed the max repeat number.");

                    return false;
                }

                var lastDisplay = displays.OrderBy(d => d.Occurance).LastOrDefault();

                // With no display, MaxValue makes the day comparison pass.
                var interval = lastDisplay != null ? DateTime.Now - lastDisplay.Occurance : TimeSpan.MaxValue;
                if (interval.TotalDays < daysBetween)
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "EvaluateHistoricalRepeat: The number of days is less than the days specified between repeats.");

                    return false;
                }
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, "Exception while OnHistoricalRepeatRule. ErrMsg: " + e.Message);
                return false;
            }

            // Passes only when both the repeat count and the spacing are within limits.
            return true;
        }

        /// <summary>
        /// Like the historical rule but with a TimeSpanFormat interval between displays and no
        /// duplicate handling. An unparsable count or interval disables the rule rather than
        /// failing it.
        /// </summary>
        private static object OnTimeBoundRepeatRule(IJsonLogicProcessor processor, JToken[] args, object data)
        {
            try
            {
                var repeatNum = args[0].Value<string>("RepeatNumber");
                var timeBetweenRepeat = args[0].Value<string>("TimespanBetween");
                var historyList = (IEnumerable<TransactionItem>)data.GetValueByName("MessageHistory");

                Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundRepeatRule: repeatNum: " + repeatNum + ", timespanBetween: " + timeBetweenRepeat);

                int.TryParse(repeatNum, out var repeatNumber);

                if (!TimeSpan.TryParseExact(timeBetweenRepeat, TimeSpanFormat, CultureInfo.InvariantCulture, out var timeBetween) || repeatNumber <= 0)
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundRepeatRule: Invalid repeatNum: " + repeatNum + " or timespanBetween: " + timeBetweenRepeat);

                    // not support either repeat number or TimeSpan between repeat
                    return true;
                }

                if (historyList?.Any() != true)
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundRepeatRule: No history for msg.");

                    return true;
                }

                var displays = historyList.Where(h => h.Type == TransactionType.Displayed);

                // seems never displayed, do not compare with time bounds
                if (!displays.Any())
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundRepeatRule: Message did not displayed yet.");

                    return true;
                }

                // With RepeatNumber 3 and three earlier displays the message is blocked, even if
                // the interval has passed.
                if (displays.Count() >= repeatNumber)
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundRepeatRule: Message exceed the max repeat number.");

                    return false;
                }

                // Cannot be null here because displays was checked to be non-empty.
                var lastDisplay = displays.OrderBy(d => d.Occurance).LastOrDefault();

                var interval = DateTime.Now - lastDisplay.Occurance;
                // With TimespanBetween "1:0:00:00" and a last display 20 hours ago, 20 hours < 1
                // day, so the message is blocked.
                if (interval < timeBetween)
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundRepeatRule: Not enough time has passed since the last display.");

                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, "Exception while OnTimeBoundRepeatRule. ErrMsg: " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Passes when the time since the message's creation date lies within [MinTimeSpan,
        /// MaxTimeSpan], both bounds inclusive.
        /// </summary>
        private static object OnTimeBoundMsgCreateProximityRule(IJsonLogicProcessor processor, JToken[] args, object data)
        {
            try
            {
                var minTimeSpan = args[0].Value<string>("MinTimeSpan");
                var maxTimeSpan = args[0].Value<string>("MaxTimeSpan");
                // The creation date arrives as a string and is parsed with DateTimeFormat below.
                var msgCreateDate = (string)data.GetValueByName("MessageCreateDate");

                Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundMsgCreateProximityRule: minTimespan: " + minTimeSpan + ", maxTimespan: " + maxTimeSpan);

                // No creation date, or no bounds at all, means the rule does not apply and passes.
                if (string.IsNullOrWhiteSpace(msgCreateDate) || (string.IsNullOrWhiteSpace(minTimeSpan) && string.IsNullOrWhiteSpace(maxTimeSpan)))
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundMsgCreateProximityRule: messageCreateDate is null or white space or both minTimespan and maxTimespan are null or white space.");

                    return true;
                }

                // Exactly one bound given is treated as a malformed rule and fails.
                if (string.IsNullOrWhiteSpace(minTimeSpan) || string.IsNullOrWhiteSpace(maxTimeSpan))
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundMsgCreateProximityRule: minTimespan: " + minTimeSpan + " or maxTimespan: " + maxTimeSpan + " are null or white space.");

                    return false;
                }

                if (!DateTime.TryParseExact(msgCreateDate, DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var msgCreateTime))
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundMsgCreateProximityRule: Invalid create date: " + msgCreateDate + ".");

                    return false;
                }

                if (!TimeSpan.TryParseExact(minTimeSpan, TimeSpanFormat, CultureInfo.InvariantCulture, out var minTime) || !TimeSpan.TryParseExact(maxTimeSpan, TimeSpanFormat, CultureInfo.InvariantCulture, out var maxTime))
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundMsgCreateProximityRule: Invalid minTimespan: " + minTimeSpan + " or maxTimespan: " + maxTimeSpan + ".");

                    return false;
                }

                // The parsed date has no time zone, so it is compared as local time against
                // DateTime.Now.
                var timespanFromCreate = DateTime.Now - msgCreateTime;

                // With min "1:0:00:00" and max "7:0:00:00", a message created 3 days ago passes,
                // but one created 8 days ago fails.
                return timespanFromCreate >= minTime && timespanFromCreate <= maxTime;
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, "Exception while OnTimeBoundMsgCreateProximityRule. ErrMsg: " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Passes when the time since the message was first installed lies within [MinTimeSpan,
        /// MaxTimeSpan]. The bounds are validated before history is checked, so malformed bounds
        /// fail even when there is no history.
        /// </summary>
        private static object OnTimeBoundMsgReceiveProximityRule(IJsonLogicProcessor processor, JToken[] args, object data)
        {
            try
            {
                var minTimeSpan = args[0].Value<string>("MinTimeSpan");
                var maxTimeSpan = args[0].Value<string>("MaxTimeSpan");
                var historyList = (IEnumerable<TransactionItem>)data.GetValueByName("MessageHistory");

                Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundMsgReceiveProximityRule: minTimespan: " + minTimeSpan + ", maxTimespan: " + maxTimeSpan);

                if (string.IsNullOrWhiteSpace(minTimeSpan) && string.IsNullOrWhiteSpace(maxTimeSpan))
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundMsgReceiveProximityRule: both minTimespan and maxTimespan are null or white space.");

                    return true;
                }

                if (string.IsNullOrWhiteSpace(minTimeSpan) || string.IsNullOrWhiteSpace(maxTimeSpan))
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundMsgReceiveProximityRule: minTimespan: " + minTimeSpan + " or maxTimespan: " + maxTimeSpan + " are null or white space.");
                    return false;
                }

                if (!TimeSpan.TryParseExact(minTimeSpan, TimeSpanFormat, CultureInfo.InvariantCulture, out var minTime) || !TimeSpan.TryParseExact(maxTimeSpan, TimeSpanFormat, CultureInfo.InvariantCulture, out var maxTime))
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundMsgReceiveProximityRule: Invalid minTimespan: " + minTimeSpan + " or maxTimespan:" + maxTimeSpan + " for message.");

                    return false;
                }

                // No history, or no install record below, means the message has not been received
                // yet, and the rule passes.
                if (historyList?.Any() != true)
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundMsgReceiveProximityRule: No history for msg.");

                    return true;
                }

                // Ordering before filtering keeps installs in time order, so the first element is
                // the earliest install.
                var installTransactionItems = historyList.OrderBy(d => d.Occurance).Where(h => h.Type == TransactionType.Installed);

                if (!installTransactionItems.Any())
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundMsgReceiveProximityRule: Message did not received yet.");

                    return true;
                }

                // Measures from the earliest install, so a reinstall does not restart the window.
                var delta = DateTime.Now - installTransactionItems.ElementAt(0).Occurance;

                // Both bounds are inclusive; only a delta strictly outside them fails.
                if (delta < minTime || delta > maxTime)
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundMsgReceiveProximityRule: Not enough time has passed since message.");

                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, "Exception while OnTimeBoundMsgReceiveProximityRule. ErrMsg: " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Passes when the time since the machine's first run lies within [MinTimeSpan,
        /// MaxTimeSpan], both bounds inclusive.
        /// </summary>
        private static object OnTimeBoundOOBEProximityRule(IJsonLogicProcessor processor, JToken[] args, object data)
        {
            try
            {
                var minTimeSpan = args[0].Value<string>("MinTimeSpan");
                var maxTimeSpan = args[0].Value<string>("MaxTimeSpan");
                // This unboxing cast runs before the bound checks. If the value is null or of
                // another type it throws, and the rule fails even when both bounds are empty.
                var oobe = (DateTimeOffset)data.GetValueByName("OobeDateTime");

                Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundOOBEProximityRule: minTimespan: " + minTimeSpan + ", maxTimespan: " + maxTimeSpan);

                if (string.IsNullOrWhiteSpace(minTimeSpan) && string.IsNullOrWhiteSpace(maxTimeSpan))
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundOOBEProximityRule: both minTimespan and maxTimespan are null or white space.");

                    return true;
                }

                // Exactly one bound given fails, matching the other proximity rules.
                if (string.IsNullOrWhiteSpace(minTimeSpan) || string.IsNullOrWhiteSpace(maxTimeSpan))
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundOOBEProximityRule: minTimespan: " + minTimeSpan + " or maxTimespan: " + maxTimeSpan + " are null or white space.");
                    return false;
                }

                if (!TimeSpan.TryParseExact(minTimeSpan, TimeSpanFormat, CultureInfo.InvariantCulture, out var minTime) || !TimeSpan.TryParseExact(maxTimeSpan, TimeSpanFormat, CultureInfo.InvariantCulture, out var maxTime))
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "OnTimeBoundOOBEProximityRule: Invalid minTimespan: " + minTimeSpan + " or maxTimespan: " + maxTimeSpan + ".");

                    return false;
                }

                // DateTime.Now is implicitly converted to a DateTimeOffset with the local offset.
                // The subtraction therefore compares absolute instants even if the first-run date
                // carries a different offset.
                var timespanFromOobe = DateTime.Now - oobe;

                return timespanFromOobe >= minTime && timespanFromOobe <= maxTime;
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, "Exception while OnTimeBoundOOBEProximityRule. ErrMsg: " + e.Message);
            }

            return false;
        }
    }
}
