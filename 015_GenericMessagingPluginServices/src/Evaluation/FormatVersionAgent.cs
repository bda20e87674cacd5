/*
 * Decides whether a message's format version is one this plugin can handle by comparing it with
 * the fixed version 1.2.1.
 */
namespace GenericMessagingPlugin.Services.Evaluation
{
    using System;

    /// <summary>
    /// Evaluate if this Plugin service can support the message.
    /// </summary>
    public static class FormatVersionAgent
    {
        public static FormatVersionResult Evaluate(string formatVersion)
        {
            var currentVersion = new Version();
            // The hard-coded 1.2.1 is the newest format accepted; anything greater fails.
            Version.TryParse("1.2.1", out currentVersion);

            var msgFormatVersion = new Version();
            // TryParse sets the out value to null when the text is null or not a valid version,
            // which is how a missing or malformed version is detected below.
            Version.TryParse(formatVersion, out msgFormatVersion);
            if (msgFormatVersion == null)
            {
                return new FormatVersionResult(EvaluationResult.Fail, ReasonType.FormatVersionMissing);
            }

            // Version compares component by component, and an absent component ranks lowest. So
            // "1.2" passes because it is below 1.2.1, while "1.3" or "1.2.2" fail as Incompatible.
            if (msgFormatVersion > currentVersion)
            {
                return new FormatVersionResult(EvaluationResult.Fail, ReasonType.Incompatible);
            }

            return new FormatVersionResult(EvaluationResult.Pass, ReasonType.Unknown);
        }

        public enum ReasonType
        {
            Unknown,

            Incompatible,

            FormatVersionMissing
        }

        public struct FormatVersionResult
        {
            public FormatVersionResult(EvaluationResult result, ReasonType reason)
            {
                this.OverallResult = result;
                this.Reason = reason;
            }

            public EvaluationResult OverallResult { get; }

            public ReasonType Reason { get; }
        }
    }
}
