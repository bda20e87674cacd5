/*
 * Decides whether a message's category permits display now, checking in a fixed order and stopping
 * at the first failing check. It looks up the category in the plugin configuration, which supplies
 * the AppId and the frequency settings. It then checks the policy for that AppId and the user's
 * preference for the category. Last, it applies spacing and per-session limits taken from the
 * display history. Any exception along the way becomes a Fail with reason Unknown.
 */
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Preferences;
using GenericMessagingPlugin.Model;
using GenericMessagingPlugin.Services.Preferences;
using GenericMessagingPlugin.Shared;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GenericMessagingPlugin.Services.Repositories.Preference;
using GenericMessagingPlugin.Services.Repositories.Transaction;

namespace GenericMessagingPlugin.Services.Evaluation
{
    public static class CategoryEvaluationAgent
    {
        /// <summary>
        /// Pairs the pass/fail outcome with the reason for it; a Pass always carries
        /// ReasonType.Unknown.
        /// </summary>
        public struct CategoryResult
        {
            public CategoryResult(EvaluationResult result, ReasonType reason)
            {
                OverallResult = result;
                Reason = reason;
            }

            public EvaluationResult OverallResult { get; }

            public ReasonType Reason { get; }
        }

        /// <summary>
        /// Unknown serves two cases: a successful pass, and a failure caused by an exception, so
        /// callers must read OverallResult to tell them apart.
        /// </summary>
        public enum ReasonType
        {
            Unknown = 0,
            InvalidConfig = 1,
            InvalidCategory = 2,
            CategoryNotFound = 3,
            CategoryDisabledByAd = 4,
            CategoryDisableBySettings = 5,
            InvalidCategorySettings = 6,
            NotEnoughTimeSinceLastOccurance = 7,
            ExceedMaxAllowedPerSession = 8,
        }
        /// <summary>
        /// Evaluate the message to see if it is allowed to show according to following priority:
        ///  - If Category policy is disabled this call will return false
        ///  - If Category is disabled by the user settings (application) this call will return false
        ///  - If MaxAllowedPerSession is reached this call will return false
        ///  - If MinimunTimeSinceLastDisplayed not reached this call will return false
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static async Task<CategoryResult> Evaluate(Message message, PluginConfiguration config, IPolicyAgent policyAgent, IMessageTransactionAgent transactionAgent, IMessagePreferenceAgent preferenceAgent)
        {
            try
            {
                // A missing or empty category list fails every message before the message itself
                // is examined.
                if (config == null || config.CategoryList == null || !config.CategoryList.Any())
                {
                    Logger.Log(Logger.LogSeverity.Warning, $"CategoryEvaluationAgent: Message: {message.Id} not allowed because invalid config file.");
                    return new CategoryResult(EvaluationResult.Fail, ReasonType.InvalidConfig);
                }

                if (string.IsNullOrEmpty(message.Category))
                {
                    Logger.Log(Logger.LogSeverity.Warning, $"CategoryEvaluationAgent: Message: {message.Id} not allowed because invalid category.");
                    return new CategoryResult(EvaluationResult.Fail, ReasonType.InvalidCategory);
                }

                var categoryName = message.Category;
                var categoryList = config.CategoryList.ToList();

                // The match is case-insensitive, and entries with a blank CategoryId are skipped;
                // if the list has duplicate ids, the first matching entry is used.
                var category = categoryList.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x.CategoryId) && x.CategoryId.Equals(categoryName, StringComparison.OrdinalIgnoreCase));

                if (category == null)
                {
                    Logger.Log(Logger.LogSeverity.Information, $"CategoryEvaluationAgent: Message: {message.Id} not allowed because category: {categoryName} not found in config.");
                    return new CategoryResult(EvaluationResult.Fail, ReasonType.CategoryNotFound);
                }

                // Policies are fetched for the category's AppId from the configuration, not for
                // any id on the message.
                var categoryPolicies = await policyAgent.GetAppCategoryPoliciesAsync(category.AppId);

                var policy = categoryPolicies.FirstOrDefault(
                    x => !string.IsNullOrWhiteSpace(x.CategoryId) && x.CategoryId.Equals(categoryName, StringComparison.OrdinalIgnoreCase));
                // Only an explicit OptOut blocks the message; a missing policy or any other value
                // lets evaluation continue.
                if (policy != null && policy.Value == Preference.OptOut)
                {
                    Logger.Log(Logger.LogSeverity.Information, $"CategoryEvaluationAgent: Message: {message.Id} not allowed because category: {categoryName} was disabled by the AD policy");
                    return new CategoryResult(EvaluationResult.Fail, ReasonType.CategoryDisabledByAd);
                }


                var settingStoreItems = preferenceAgent.GetPreferencesByType(categoryName);

                // Only the first stored preference is consulted, and only IsEnabled == 0 disables
                // the category; with no stored preference the category counts as enabled.
                if (settingStoreItems.Any() && settingStoreItems.FirstOrDefault().IsEnabled == 0)
                {
                    Logger.Log(Logger.LogSeverity.Information, $"CategoryEvaluationAgent: Message: {message.Id} not allowed because category: {categoryName} is disabled from settings");
                    return new CategoryResult(EvaluationResult.Fail, ReasonType.CategoryDisableBySettings);
                }

                // SessionDuration is the look-back window for counting displays, and
                // SessionSpacing is the minimum gap since the last display; for example,
                // "0:1:00:00" is a one-hour window.
                var timeSpan = ParseTimeSpan(category.SessionDuration);
                var minTimeSinceLastDisplay = ParseTimeSpan(category.SessionSpacing);

                // If any of the three settings fails to parse, the message is failed rather than a
                // default being used; PerSession must be a plain integer string.
                if (!timeSpan.HasValue || !minTimeSinceLastDisplay.HasValue || !int.TryParse(category.PerSession, out var maxAllowedPerSession))
                {
                    Logger.Log(Logger.LogSeverity.Information, $"CategoryEvaluationAgent: Message: {message.Id} not allowed because category: SessionDuration, SessionSpacing or PerSession for category {categoryName} is not valid");
                    return new CategoryResult(EvaluationResult.Fail, ReasonType.InvalidCategorySettings);
                }

                // Retrieves only Displayed transactions within the window, using the CategoryId
                // spelling from the configuration.
                var history = transactionAgent.GetHistoryForCategory(category.CategoryId, TransactionType.Displayed, timeSpan.Value);
                var countForTimeSpan = history.Count();
                Logger.Log(Logger.LogSeverity.Information, $"CategoryEvaluationAgent: Records: {history.Count()} for category {categoryName} within timespan.");
                // The spacing check needs a previous display; when the window holds no history,
                // only the count limit below applies.
                if (history.Any())
                {
                    // check minTimeSinceLastDisplay
                    var lastOccurance = history.OrderByDescending(x => x.Occurance).First();

                    // Local time is compared with the stored occurrence; if the last display was
                    // 10 minutes ago and SessionSpacing is "0:0:30:00", then 10 minutes is less
                    // than 30 and the message fails.
                    var lastOccuranceTimespan = DateTime.Now - lastOccurance.Occurance;
                    if (minTimeSinceLastDisplay != null && lastOccuranceTimespan < minTimeSinceLastDisplay)
                    {
                        Logger.Log(Logger.LogSeverity.Information, $"CategoryEvaluationAgent: Message: {message.Id} not allowed because not enough time since last occurance.");
                        return new CategoryResult(EvaluationResult.Fail, ReasonType.NotEnoughTimeSinceLastOccurance);
                    }
                }

                // The count comes from the same window; with PerSession "3", three displays in the
                // window fail the message, and "0" blocks the category entirely.
                if (countForTimeSpan >= maxAllowedPerSession)
                {
                    Logger.Log(Logger.LogSeverity.Information, $"CategoryEvaluationAgent: Message: {message.Id} not allowed because already exceed limit per sesion");
                    return new CategoryResult(EvaluationResult.Fail, ReasonType.ExceedMaxAllowedPerSession);
                }

                return new CategoryResult(EvaluationResult.Pass, ReasonType.Unknown);
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, "Exception while CategoryEvaluationAgent.Evaluate. ErrMsg: " + e.Message);
                return new CategoryResult(EvaluationResult.Fail, ReasonType.Unknown);
            }
        }

        /// <summary>
        /// Returns null for blank text or any text that does not match the four-part
        /// day:hour:minute:second layout; for example, "1:12" yields null, which Evaluate reports
        /// as InvalidCategorySettings.
        /// </summary>
        private static TimeSpan? ParseTimeSpan(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            // 1:12:59:57 => 1 day, 12 hrs, 59 mins, 57 sec
            var format = @"d\:h\:mm\:ss";
            if (TimeSpan.TryParseExact(text, format, CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }

            return null;
        }

    }
}
