/*
 * Defines how a message is judged for display: ReasonType names the check involved,
 * EvaluationResult gives its outcome, and IMessageEvaluationAgent evaluates one message, being
 * told whether a request is required.
 */
using GenericMessagingPlugin.Model;
using System.Threading.Tasks;

namespace GenericMessagingPlugin.Services.Evaluation
{
    public enum ReasonType
    {
        RequestRequired,
        IncompatibleFormatVersion,
        Revoked,
        AssociatedApp,
        Category,
        DisplayDate,
        Rules,
        AudienceTest,
        Pass,
        Error,
    }

    public enum EvaluationResult
    {
        Unknown,
        Pass,
        Fail,
        NotSupported
    }

    public interface IMessageEvaluationAgent
    {
        Task<MergedEvalResult> EvaluateMessageAsync(Message message, bool requestRequired);
    }
}
