/*
 * Decides whether today falls inside a message's display window, given as start and end strings in
 * MM/dd/yyyy form. Giving neither date means no restriction and passes, while giving only one
 * fails. Both dates are parsed as midnight local dates, and the end date counts as a whole day.
 * Parse errors are caught and become a Fail with reason Unknown.
 */
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.Globalization;

namespace GenericMessagingPlugin.Services.Evaluation
{
    public static class DisplayDateEvaluationAgent
    {
        /// <summary>
        /// Pairs the pass/fail outcome with the reason that decided it.
        /// </summary>
        public struct DisplayDateResult
        {
            public DisplayDateResult(EvaluationResult result, ReasonType reason)
            {
                OverallResult = result;
                Reason = reason;
            }

            public EvaluationResult OverallResult { get; }

            public ReasonType Reason { get; }
        }

        public enum ReasonType
        {
            Unknown = 0,
            DisplayDateNotSpecified = 1,
            InvalidDisplayStartDate = 2,
            InvalidDisplayEndDate = 3,
            TimeInDisplayRange = 4,
            TimeNotInDisplayRange = 5,
        }
        public static DisplayDateResult Evaluate(string displayStartDate, string displayEndDate)
        {
            // The empty checks run before any parsing, so a half-specified window fails with a
            // specific reason instead of reaching ParseExact.
            if (string.IsNullOrEmpty(displayStartDate) && string.IsNullOrEmpty(displayEndDate))
            {
                Logger.Log(Logger.LogSeverity.Information, $"Both displayStartDate and displayEndDate are null/empty");
                return new DisplayDateResult(EvaluationResult.Pass, ReasonType.DisplayDateNotSpecified);
            }
            else if (string.IsNullOrEmpty(displayStartDate))
            {
                Logger.Log(Logger.LogSeverity.Warning, $"displayStartDate is null/empty");
                return new DisplayDateResult(EvaluationResult.Fail, ReasonType.InvalidDisplayStartDate);
            }
            else if (string.IsNullOrEmpty(displayEndDate))
            {
                Logger.Log(Logger.LogSeverity.Warning, $"displayEndDate is null/empty");
                return new DisplayDateResult(EvaluationResult.Fail, ReasonType.InvalidDisplayEndDate);
            }
            try
            {
                // Local time is used, and the parsed dates carry no time of day, so they compare
                // as midnight local dates.
                var now = DateTime.Now;
                // ParseExact throws on any other layout, such as a missing leading zero or a dash
                // separator; the catch below turns that into Fail with reason Unknown.
                var start = DateTime.ParseExact(displayStartDate, "MM/dd/yyyy", CultureInfo.InvariantCulture);
                var end = DateTime.ParseExact(displayEndDate, "MM/dd/yyyy", CultureInfo.InvariantCulture);

                // The start is inclusive from its midnight, and adding one day to the end keeps
                // the whole end day in range: with end day D, the message passes until just before
                // midnight after D.
                if (now >= start && now < end.AddDays(1))
                {
                    return new DisplayDateResult(EvaluationResult.Pass, ReasonType.TimeInDisplayRange);
                }

                Logger.Log(Logger.LogSeverity.Information, "Current time is not in display date range. displayStartDate: " + displayStartDate + ", displayEndDate: " + displayEndDate);
                return new DisplayDateResult(EvaluationResult.Fail, ReasonType.TimeNotInDisplayRange);
            }
            catch (Exception e)
            {
                // Parsing errors land here and are reported as Unknown, not as
                // InvalidDisplayStartDate or InvalidDisplayEndDate.
                Logger.Log(Logger.LogSeverity.Error, "Exception while Evaluate DisplayDate. ErrMsg: " + e.Message);
                return new DisplayDateResult(EvaluationResult.Fail, ReasonType.Unknown);
            }
        }
    }
}
