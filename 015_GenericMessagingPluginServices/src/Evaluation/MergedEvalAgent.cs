/*
 * Decides whether a single message may be shown by running a fixed chain of checks and stopping at
 * the first one that does not pass. The request-required and format-version checks run first
 * because they need only the message. Configuration and machine information are then loaded for
 * the revocation, associated-app, category, display-date and rules checks. A failing check,
 * whatever its own reason, is reported as Fail with one merged reason naming that check.
 * Audience-test messages fail last, after a telemetry event is logged. Any exception, including
 * one caused by a null message, becomes Unknown with reason Error.
 */
namespace GenericMessagingPlugin.Services.Evaluation
{
    using System;
    using System.Threading.Tasks;
    
    using GenericMessagingPlugin.Model;
    using GenericMessagingPlugin.Services.Preferences;
    using GenericMessagingPlugin.Services.Repositories;
    using GenericMessagingPlugin.Services.Repositories.Config;
    using GenericMessagingPlugin.Services.Repositories.Preference;
    using GenericMessagingPlugin.Services.Repositories.Transaction;
    using GenericMessagingPlugin.Shared;
    using GenericMessagingPlugin.Shared.Telemetry;
    
    using Evritra.Modern.CoreTypes.Contracts.SystemInformation;
    using Evritra.Modern.Utilities.Patterns.Ioc;
    using Evritra.Modern.Utilities.Services.Logging;

    /// <summary>
    /// Outcome of the whole chain: OverallResult plus the reason naming the check that decided it,
    /// or Pass when all checks succeed.
    /// </summary>
    public struct MergedEvalResult
    {
        public MergedEvalResult(EvaluationResult overall, ReasonType reason)
        {
            this.OverallResult = overall;
            this.Reason = reason;
        }

        public EvaluationResult OverallResult { get; }

        public ReasonType Reason { get; }
    }

    /// <summary>
    /// MessageEvaluationAgent, apply a set of Criterion to check if the message is applicable.
    /// </summary>
    public class MergedEvaluationAgent : IMessageEvaluationAgent
    {
        private readonly IConfigAgent configAgent;
        private readonly IMessageTransactionAgent transactionAgent;
        private readonly IPolicyAgent policyAgent;
        private readonly IMessagePreferenceAgent preferenceAgent;

        public MergedEvaluationAgent()
        {
            var instance = InstanceContainer.GetInstance();

            this.configAgent = instance.Resolve<IConfigAgent>();
            this.transactionAgent = instance.Resolve<IMessageTransactionAgent>();
            this.policyAgent = instance.Resolve<IPolicyAgent>();
            // The preference agent is created directly rather than resolved from the container
            // like the other three.
            this.preferenceAgent = new MessagePreferenceRepository();
        }

        public async Task<MergedEvalResult> EvaluateMessageAsync(Message message, bool isRequestRequired)
        {
            try
            {
                return await this.EvaluateMessage(message, isRequestRequired);
            }
            catch (Exception ex)
            {
                // message?.Id guards the log line because a null message reaches this handler
                // through the exception it raises in EvaluateMessage.
                Logger.Log(ex, $"MessageEvalAgent: Exception while evaluating message {message?.Id}");
                
                return new MergedEvalResult(EvaluationResult.Unknown, ReasonType.Error);
            }
        }

        private async Task<MergedEvalResult> EvaluateMessage(Message message, bool isRequestRequired)
        {
            // isRequestRequired says whether the caller is serving an explicit request; it must
            // equal the message's own RequestRequired flag.
            var reqRequiredResult = RequestRequiredAgent.Evaluate(message.RequestRequired, isRequestRequired);
            if (reqRequiredResult.OverallResult != EvaluationResult.Pass)
            {
                Logger.Log(Logger.LogSeverity.Info, $"MergedEvalAgent: RequestRequired: Message {message.Title} is NOT applicable. Result: {reqRequiredResult.OverallResult}. Reason: {reqRequiredResult.Reason}");
                return new MergedEvalResult(EvaluationResult.Fail, ReasonType.RequestRequired);
            }

            var fmtVerResult = FormatVersionAgent.Evaluate(message.FormatVersion);
            if (fmtVerResult.OverallResult != EvaluationResult.Pass)
            {
                Logger.Log(Logger.LogSeverity.Info, $"MergedEvalAgent: FormatVersion: Message {message.Title} is NOT applicable. Result: {fmtVerResult.OverallResult}. Reason: {fmtVerResult.Reason}");
                return new MergedEvalResult(EvaluationResult.Fail, ReasonType.IncompatibleFormatVersion);
            }

            var config = await this.configAgent.GetConfigurationAsync();
            // Machine information comes from the MachineInformationAgent singleton, not from the
            // container, and is used only by the rules check.
            MachineInformation machineInfo = await GenericMessagingPlugin.Services.Repositories.MachineInformationAgent.GetInstance().GetSystemInformationAsync();
            
            // A null configuration gives a null revoked list, which RevokedAgent treats as nothing
            // revoked.
            var revokeResult = RevokedAgent.Evaluate(message.Id, config?.RevokedItemList);
            if (revokeResult.OverallResult != EvaluationResult.Pass)
            {
                Logger.Log(Logger.LogSeverity.Info, $"MergedEvalAgent: Revoke: Message {message.Title} is NOT applicable. Result: {revokeResult.OverallResult}. Reason: {revokeResult.Reason}");
                return new MergedEvalResult(EvaluationResult.Fail, ReasonType.Revoked);
            }

            var associatedAppResult = AssociatedAppEvaluationAgent.Evaluate(message);
            if (associatedAppResult.OverallResult != EvaluationResult.Pass)
            {
                Logger.Log(Logger.LogSeverity.Info, $"MergedEvalAgent: AssociatedApp: Message {message.Title} is NOT applicable. Result: {associatedAppResult.OverallResult}. Reason: {associatedAppResult.Reason}");
                return new MergedEvalResult(EvaluationResult.Fail, ReasonType.AssociatedApp);
            }

            // Category is the only asynchronous check, and it needs the policy, transaction and
            // preference agents.
            var categoryResult = await CategoryEvaluationAgent.Evaluate(message, config, this.policyAgent, this.transactionAgent, this.preferenceAgent);
            if (categoryResult.OverallResult != EvaluationResult.Pass)
            {
                Logger.Log(Logger.LogSeverity.Info, $"MergedEvalAgent: Category: Message {message.Title} is NOT applicable. Result: {categoryResult.OverallResult}. Reason: {categoryResult.Reason}");
                return new MergedEvalResult(EvaluationResult.Fail, ReasonType.Category);
            }

            var displayDateResult = DisplayDateEvaluationAgent.Evaluate(message.DisplayStartDate, message.DisplayEndDate);
            if (displayDateResult.OverallResult != EvaluationResult.Pass)
            {
                Logger.Log(Logger.LogSeverity.Info, $"MergedEvalAgent: DisplayDate: Message {message.Title} is NOT applicable. Result: {displayDateResult.OverallResult}. Reason: {displayDateResult.Reason}");
                return new MergedEvalResult(EvaluationResult.Fail, ReasonType.DisplayDate);
            }

            var ruleResult = RulesEvaluationAgent.Evaluate(message, machineInfo, this.transactionAgent);
            if (ruleResult.OverallResult != EvaluationResult.Pass)
            {
                Logger.Log(Logger.LogSeverity.Info, $"MergedEvalAgent: Rules: Message {message.Title} is NOT applicable. Result: {ruleResult.OverallResult}. Reason: {ruleResult.Reason}");
                return new MergedEvalResult(EvaluationResult.Fail, ReasonType.Rules);
            }

            // Audience-test messages must pass every other check before being rejected here. The
            // telemetry event is therefore recorded only for messages that would otherwise be
            // shown.
            if (message.AudienceTest)
            {
                Logger.Log(Logger.LogSeverity.Info, "MergedEvalAgent: Message " + message.Title + " is NOT applicable cause it is AudienceTest message");
				MessagingEvent messagingEvent = EventFactory.CreateMessageActionEvent(message.Association, message.Id.ToString(), message.Title, EventFactory.Constants.ActionType.LockScreen);
				EventLogger.GetInstance().Log(messagingEvent);
				return new MergedEvalResult(EvaluationResult.Fail, ReasonType.AudienceTest);
            }

            return new MergedEvalResult(EvaluationResult.Pass, ReasonType.Pass);
        }
    }
}
