/*
 * Checks that a message's textual RequestRequired flag matches whether the caller is serving a
 * request. A blank flag fails as RequestMissing, and a differing or unparseable one fails as
 * RequestMismatch.
 */
namespace GenericMessagingPlugin.Services.Evaluation
{
    public static class RequestRequiredAgent
    {
        public static RequestRequiredResult Evaluate(string messageRequestRequired, bool isRequestRequired)
        {
            if (!string.IsNullOrWhiteSpace(messageRequestRequired))
            {
                bool? msgRequestRequired = null;
                bool requestRequired = false;
                // bool.TryParse accepts "true" or "false" in any case. Other text, such as "yes",
                // leaves msgRequestRequired null, and null never equals a bool, so it fails as a
                // mismatch.
                if (bool.TryParse(messageRequestRequired, out requestRequired))
                {
                    msgRequestRequired = requestRequired;
                }

                if (msgRequestRequired != isRequestRequired)
                {
                    return new RequestRequiredResult(EvaluationResult.Fail, ReasonType.RequestMismatch);
                }
            }
            else
            {
                return new RequestRequiredResult(EvaluationResult.Fail, ReasonType.RequestMissing);
            }

            return new RequestRequiredResult(EvaluationResult.Pass, ReasonType.Unknown);
        }

        public enum ReasonType
        {
            Unknown,

            RequestMismatch,

            RequestMissing
        }

        public struct RequestRequiredResult
        {
            public RequestRequiredResult(EvaluationResult result, ReasonType reason)
            {
                this.OverallResult = result;
                this.Reason = reason;
            }

            public EvaluationResult OverallResult { get; }

            public ReasonType Reason { get; }
        }
    }
}
