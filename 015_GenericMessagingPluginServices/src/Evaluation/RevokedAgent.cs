/*
 * Fails a message whose id appears in the configured revoked-item list and passes it otherwise,
 * including when the list is null or empty.
 */
namespace GenericMessagingPlugin.Services.Evaluation
{
    using System;
    using System.Linq;

    using GenericMessagingPlugin.Shared;

    /// <summary>
    /// Evaluate if the message has been revoked.
    /// </summary>
    public static class RevokedAgent
    {
        public static RevokedResult Evaluate(Guid messageId, Item[] revokedItemList)
        {
            if (revokedItemList == null || !revokedItemList.Any())
            {
                return new RevokedResult(EvaluationResult.Pass, ReasonType.Unknown);
            }

            //check policy revoked item list.
            foreach (var revokedItem in revokedItemList)
            {
                // Guid.ToString gives the lowercase hyphenated form, and the case-insensitive
                // compare also matches ids stored in uppercase; ids written with braces or in
                // other formats would not match.
                if (revokedItem.ItemId.Equals(messageId.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    return new RevokedResult(EvaluationResult.Fail, ReasonType.Revoked);
                }
            }
            
            return new RevokedResult(EvaluationResult.Pass, ReasonType.Unknown);
        }

        public enum ReasonType
        {
            Unknown,

            Revoked
        }

        public struct RevokedResult
        {
            public RevokedResult(EvaluationResult result, ReasonType reason)
            {
                this.OverallResult = result;
                this.Reason = reason;
            }

            public EvaluationResult OverallResult { get; }

            public ReasonType Reason { get; }
        }
    }
}
