/*
 * Collects messages, filters them and queues them for display, either for every known message or
 * for one message requested by id. Both public entry points first run a one-time initialization,
 * guarded by a semaphore, that refreshes configuration and online messages. Messages then pass a
 * quiet-time gate and get an Installed transaction, condition evaluation, information-table rows
 * and schedule entries. Whatever the schedule then holds is handed to the shared queue for
 * dispatch. A list of MessageResult entries, one per input message, is built before filtering, and
 * later steps fill in its descriptions and queued flags. The quiet-time decision comes from an RPC
 * service, with a fallback computed from registry values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GenericMessagingPlugin.Services.Repositories.Messages;
using GenericMessagingPlugin.Model;
using GenericMessagingPlugin.Services.Cloud;
using GenericMessagingPlugin.Services.Evaluation;
using GenericMessagingPlugin.Services.Network;
using GenericMessagingPlugin.Services.Notify;
using GenericMessagingPlugin.Services.Repositories;
using GenericMessagingPlugin.Services.Repositories.Config;
using GenericMessagingPlugin.Services.Repositories.Resources;
using GenericMessagingPlugin.Services.Repositories.Transaction;
using GenericMessagingPlugin.Services.Transform;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Commands;
using Evritra.Modern.CoreTypes.Contracts.SystemInformation;
using Evritra.Modern.Utilities.Patterns.Ioc;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Vantage;
using GenericMessagingPlugin.Shared;
using Evritra.VantageService.Utilities;
using SerializeUtil = Evritra.VantageService.Utilities.SerializeUtil;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.RegistryUtil;
using SLRecs;

namespace GenericMessagingPlugin.Services
{
    public class MessagingEngine
    {
        /// <summary>
        /// Created lazily by GetInstance. Because the constructor is private, that is the only way
        /// to get an engine, so all callers share the agents, the initialization flag and
        /// CmsMessagesList.
        /// </summary>
        private static MessagingEngine _instance;
        private readonly RpcClient _rpcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
        /// <summary>
        /// A count of one makes InitializeAsync a critical section, so concurrent callers wait for
        /// the first initialization instead of running the updaters side by side.
        /// </summary>
        private readonly SemaphoreSlim _initializeSemaphore = new SemaphoreSlim(1);
        private const string OobeContract = "VantageService.OOBE";
        private const string CalcQuietPeriodCommand = "Calc-QuietPeriod";
        private const string QuietPeriodMinutesValueName = "QuietPeriodMinutes";
        private const string OobeTimeCountValueName = "OobeTimeCount";
        private const string OobeTimeCountIntervalValueName = "OobeTimeCountInterval";
        /// <summary>
        /// The registry key holding the three values read by the fallback quiet-time check: elapsed
        /// count, count interval and quiet period minutes.
        /// </summary>
        private const string OobeTimeCountRegKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Evritra\OOBE";

        private readonly IMessageRespository _messageRepository;
        private readonly IMessageTransactionAgent _transactionAgent;
        private readonly IMessageScheduleAgent _scheduleAgent;
        private readonly IMessageEvaluationAgent _evaluationAgent;
        private readonly IMachineInformationAgent _systemInfoAgent;
        private readonly MessageInformationRepository _informationRepository;
        private readonly ICampaignDigestManager _campaignDigestManager;
        /// <summary>
        /// Set only after both updaters succeed, so a failed initialization is retried on the next
        /// public call.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Set to true by GetMessageFromUpeAsync when the campaign digest manager returns the
        /// requested message; nothing in this class resets it.
        /// </summary>
        public bool IsCMSMessage;

        public static MessagingEngine GetInstance()
        {
            return _instance ?? (_instance = new MessagingEngine());
        }

        private MessagingEngine()
        {
            // Configuration is ensured before the container is queried, so the container can
            // resolve the agents below.
            PluginConfiguration.EnsureConfigured();
            var instance = InstanceContainer.GetInstance();
            _messageRepository = instance.Resolve<IMessageRespository>();
            _transactionAgent = instance.Resolve<IMessageTransactionAgent>();
            _scheduleAgent = instance.Resolve<IMessageScheduleAgent>();
            _evaluationAgent = instance.Resolve<IMessageEvaluationAgent>();
            _systemInfoAgent = instance.Resolve<IMachineInformationAgent>();
            _campaignDigestManager = instance.Resolve<ICampaignDigestManager>();
            _informationRepository = new MessageInformationRepository();
        }

        private async Task InitializeAsync()
        {
            // The wait comes before the flag check, so a caller arriving during another caller's
            // initialization sees the flag only after that attempt has finished.
            await _initializeSemaphore.WaitAsync().ConfigureAwait(false);

            if (!_isInitialized)
            {
                try
                {
                    await ConfigurationUpdater.GetInstance().UpdateAsync().ConfigureAwait(false);
                    await OnlineMessageUpdater.GetInstance().UpdateAsync().ConfigureAwait(false);
                    _isInitialized = true;
                }
                catch (Exception ex)
                {
                    // The exception is logged and swallowed, so callers go on with whatever the
                    // repositories already hold.
                    Logger.Log(ex, "MessagingEngine: failed to initialize!");
                }
            }

            // Reached after success and after a logged failure alike, because the catch handles
            // every exception thrown by the updaters.
            _initializeSemaphore.Release();
        }

        /// <summary>
        /// Replaced with the digest manager's messages on each CollectAndDisplayMessagesAsync call.
        /// </summary>
        public List<Message> CmsMessagesList = new List<Message>();

        public async Task CollectAndDisplayMessagesAsync(CancellationToken cancelToken)
        {
            await InitializeAsync().ConfigureAwait(false);

            // local messages
            var localMessages = await _messageRepository.GetAllMessagesAsync().ConfigureAwait(false);

            //online messages
            var cmsMessages = await _campaignDigestManager.GetAllMessagesAsync().ConfigureAwait(false);
            CmsMessagesList = cmsMessages.ToList(); //save online messages for resource use


            var allMessages = new List<Message>();
            // Local messages come first, so evaluation and result entries follow that order before
            // the online ones.
            allMessages.AddRange(localMessages);
            allMessages.AddRange(cmsMessages);

            // Bulk path: requests are not treated as required, and dispatch is awaited before
            // returning. The per-message results are discarded here.
            await FilterAndDisplayMessagesAsync(allMessages, false, true, cancelToken).ConfigureAwait(false);

        }

        /// <summary>
        /// Shared static results returned to callers for the failure cases of
        /// CollectAndDisplayMessageAsync and ReceiveMessageAsync.
        /// </summary>
        private static readonly MessageRequestResult InvalidRequestData = new MessageRequestResult
        {
            Result = Result.Failed,
            Description = "Invalid request data"
        };

        /// <summary>
        /// Returned whenever no source yields a message for the id, including offline lookups and
        /// unmatched resource variants.
        /// </summary>
        private static readonly MessageRequestResult MessageNotFound = new MessageRequestResult
        {
            Result = Result.Failed,
            Description = "An error occured while copying the message file."
        };

        /// <summary>
        /// Returned by ReceiveMessageAsync when no result entry matches the message id. That
        /// happens when FilterAndDisplayMessagesAsync exits early on quiet time, before any entries
        /// are created.
        /// </summary>
        private static readonly MessageRequestResult ExceedQuantityLimit = new MessageRequestResult
        {
            Result = Result.Failed,
            Description = "Was not queued, possibly because of time/quantity limits"
        };

        /// <summary>
        /// Stores each key/value pair of the request's Resources as a Substitution resource under
        /// the request id. Null or empty Resources writes nothing, and any failure is logged and
        /// swallowed so the request still proceeds.
        /// </summary>
        private void AddSubstitutionToResource(MessageQueueRequest messageQueueRequest)
        {
            try
            {
                var substitutionList = messageQueueRequest?.Resources?.ToList();
                if (null != substitutionList && substitutionList.Any())
                {
                    var msgId = new Guid(messageQueueRequest.Id);
                    var repo = new MessageResourceRepository();
                    foreach (var substitution in substitutionList)
                    {
                        repo.AddToResource(msgId, ResourceType.Substitution, substitution.Key, substitution.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "AddSubstitutionToResource failed in an unexpected way");
            }
        }

        public async Task<MessageRequestResult> CollectAndDisplayMessageAsync(MessageQueueRequest messageQueueRequest, CancellationToken cancelToken)
        {
            await InitializeAsync().ConfigureAwait(false);

            if (null == messageQueueRequest || string.IsNullOrEmpty(messageQueueRequest.Id))
            {
                return InvalidRequestData;
            }

            // new Guid throws FormatException on text that is not a GUID. Only null or empty ids
            // are screened above.
            var msgId = new Guid(messageQueueRequest.Id);
            Message message = null;
            // Ids the settings agent recognizes get their content from bundled resources and never
            // from the network or the repositories.
            if (SLRecsSettingsAgent.GetInstance().IsSLRecsMessage(msgId))
            {
                message = GetMessageFromResource(msgId);
            }
            else
            {
                // The digest manager, which needs connectivity, is tried first. Only a null result
                // falls through to the file location or the local repository.
                message = await GetMessageFromUpeAsync(messageQueueRequest).ConfigureAwait(false) ?? await GetMessageFromCmsAsync(messageQueueRequest).ConfigureAwait(false);
            }

            if (null == message)
            {
                RecordErrorIfSLRecsMessage(msgId);
                return MessageNotFound;
            }

            // Substitutions are stored after the message is found and before queueing, where
            // QueueAndDisplayMessagesAsync reads resources by message id to resolve them.
            AddSubstitutionToResource(messageQueueRequest);

            return await ReceiveMessageAsync(message, cancelToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Asks the settings agent which of three variants the id is, checking one-page, then
        /// two-page, then one-page-without. An id that matches none leaves the content empty and
        /// returns null, which the caller turns into MessageNotFound.
        /// </summary>
        private Message GetMessageFromResource(Guid msgId)
        {
            var messageContent = string.Empty;
            if (SLRecsSettingsAgent.GetInstance().IsSLRecsOnePageMessage(msgId))
            {
                messageContent = ResourceLoader.GetInstance().GetSLRecsMessage("VantageSLRecsOnePage");
            }
            else if (SLRecsSettingsAgent.GetInstance().IsSLRecsTwoPageMessage(msgId))
            {
                messageContent = ResourceLoader.GetInstance().GetSLRecsMessage("VantageSLRecs");
            }
            else if (SLRecsSettingsAgent.GetInstance().IsSLRecsOnePageWithoutVantageMessage(msgId))
            {
                messageContent = ResourceLoader.GetInstance().GetSLRecsMessage("VantageSLRecsOnePageNoVantage");
            }

            if (string.IsNullOrEmpty(messageContent))
            {
                return null;
            }

            return SerializeUtil.Serialization<Message>.FromJson(messageContent);
        }

        /// <summary>
        /// Returns null both when there is no connectivity and when the digest manager does not
        /// know the id.
        /// </summary>
        private async Task<Message> GetMessageFromUpeAsync(MessageQueueRequest messageQueueRequest)
        {
            Message message = null;
            if (NetworkAgent.CheckInternetConnectivity())
            {
                message = await _campaignDigestManager.GetMessageAsync(new Guid(messageQueueRequest.Id)).ConfigureAwait(false);
                if (message != null)
                {
                    IsCMSMessage = true;
                }
            }
            else
            {
                Logger.Log(Logger.LogSeverity.Information, "There is no internet connection");
            }

            return message;
        }

        /// <summary>
        /// With a FileLocation, the file is first added to the local repository under the request
        /// id and then parsed. If the add fails, the result is null. Without one, the local
        /// repository is looked up by id.
        /// </summary>
        private async Task<Message> GetMessageFromCmsAsync(MessageQueueRequest messageQueueRequest)
        {
            Message message = null;
            Logger.Log(Logger.LogSeverity.Information, "Try to get message from CMS: " + messageQueueRequest.Id);

            if (!string.IsNullOrEmpty(messageQueueRequest.FileLocation))
            {
                var fileInfo = new FileInfo(messageQueueRequest.FileLocation);
                if (await LocalMessageRespository.GetInstance().AddMessageFileAsync(fileInfo, messageQueueRequest.Id).ConfigureAwait(false))
                {
                    // Only the first message parsed from the file is used; a file with none yields
                    // null.
                    message = LocalMessageRespository.GetLooseMessage(fileInfo).FirstOrDefault();
                }
            }
            else
            {
                message = await _messageRepository.GetMessageAsync(new Guid(messageQueueRequest.Id)).ConfigureAwait(false);
                Logger.Log(Logger.LogSeverity.Information, $"Message Information: {message?.Id} {message?.Title}");
            }

            return message;
        }

        /// <summary>
        /// Sends the error choice notification only for ids the settings agent recognizes.
        /// Exceptions are logged so the caller can still return MessageNotFound.
        /// </summary>
        private void RecordErrorIfSLRecsMessage(Guid msgId)
        {
            try
            {
                if (SLRecsSettingsAgent.GetInstance().IsSLRecsMessage(msgId))
                {
                    new SLRecsNotificationResponder().ReceiveNotification(SLRecsConstants.ErrorChoice, "uidisplayerror");
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, $"Exception while RecordErrorIfSLRecsMessage: {ex.Message}");
            }
        }

        /// <summary>
        /// One entry per input message. WasQueued stays false and Description stays null until
        /// evaluation or queueing sets them.
        /// </summary>
        public class MessageResult
        {
            public Guid Id;
            public bool WasQueued;
            public string Description;
        }

        /// <summary>
        /// Runs the pipeline in order: empty check, quiet-time gate, install history with result
        /// entries, filtering and scheduling, then queueing. The early returns yield an empty list.
        /// </summary>
        private async Task<IEnumerable<MessageResult>> FilterAndDisplayMessagesAsync(IEnumerable<Message> requestedMessageList, bool isRequestRequired, bool shouldWait, CancellationToken cancelToken)
        {
            var messageResultList = new List<MessageResult>();
            if (requestedMessageList == null || !requestedMessageList.Any())
            {
                Logger.Log(Logger.LogSeverity.Warning,
                    "MessagingEngine: Skip FilterAndDisplayMessagesAsync since messageResultList is null or empty.");
                return messageResultList;
            }

            if (IsNewWindowsQuietTime())
            {
                Logger.Log(Logger.LogSeverity.Information,
                    "MessagingEngine: this is new Windows in quiet time, suppress all messages.");
                return messageResultList;
            }

            // Must run before filtering and queueing, since both look up entries in
            // messageResultList by message id.
            RecordMessageInstallHistory(requestedMessageList, messageResultList);

            // The returned messages are those the schedule holds afterwards, drawn from the
            // requested list.
            var modifiedList = await FilterMessagesAsync(requestedMessageList, isRequestRequired, messageResultList).ConfigureAwait(false);

            await QueueAndDisplayMessagesAsync(modifiedList, messageResultList, shouldWait, cancelToken).ConfigureAwait(false);

            return messageResultList;
        }

        /// <summary>
        /// Quiet time is skipped entirely once any Displayed transaction exists. Otherwise the RPC
        /// contract decides, and any exception from it switches to the registry-based computation.
        /// </summary>
        private bool IsNewWindowsQuietTime()
        {
            try
            {
                // A machine that has ever displayed a message is never treated as in quiet time.
                if (AnyMessageEverPoppedUp())
                {
                    Logger.Log(Logger.LogSeverity.Information,
                        "IsNewWindowsQuietTime: True since there is message has ever been popped up");
                    return false;
                }
            	return IsNewWindowsQuietTimeByContract();
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error,
                    "MessagingEngine: Exception while checking new Windows quiet time via VantageService.OOBE-Calc-QuietPeriod. ErrMsg: " +
                    ex.Message);
				return IsNewWindowsQuietTimeBySelf();
            }
        }

		private bool AnyMessageEverPoppedUp()
	    {
			// Scans the whole transaction history, not just the messages in the current request.
			return _transactionAgent.GetAllHistory().Any(msg => msg.Type == TransactionType.Displayed);
	    }

	    private bool IsNewWindowsQuietTimeByContract()
	    {
			// The request JSON is built by string concatenation with a null payload; the constants
			// supply the contract and command names.
			var request = "{\"contract\":\"" + OobeContract + "\",\"command\":\"" + CalcQuietPeriodCommand + "\",\"payload\":null}";
			var response = _rpcClient.MakeRequest(request, null, null);
			var result = SerializeUtil.Serialization<Response>.FromJson(response);
            // A nonzero error code becomes an exception, so IsNewWindowsQuietTime's catch falls
            // back to IsNewWindowsQuietTimeBySelf.
            if (result.ErrorCode != 0)
            {
				throw new Exception($"ErrCode: {result.ErrorCode}, ErrDesc: {result.ErrorDesc}");
            }
			var quietPeriodResponse = SerializeUtil.Serialization<QuietPeriodResponse>.FromJson(result.Payload);
			return quietPeriodResponse.IsQuietPeriod;
	    }

        /// <summary>
        /// Quiet only when the OS version is at or above the filter and the elapsed count is below
        /// the number of intervals in the quiet period. Any exception gives false.
        /// </summary>
        private bool IsNewWindowsQuietTimeBySelf()
	    {
            try
            {
                if (!IsNewWindowsSystem())
                {
                    Logger.Log(Logger.LogSeverity.Information,
                        "IsNewWindowsQuietTime: False since it is not new windows system.");
                    return false;
                }
                // Integer division truncates. With 60 minutes and an interval of 10, the limit is
                // 6, so a count of 3 is quiet and 6 is not. With an interval of 25, the limit
                // drops to 2.
                return GetOobeTimeCount() < GetQuietPeriodMinutes()/GetOobeTimeCountInterval();
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error,
                    "Exception while IsNewWindowsQuietTimeBySelf. ErrMsg: " +
                    ex.Message);
            }
            return false;
        }

        private bool IsNewWindowsSystem()
        {
            try
            {
                var versionFilter = SLRecsSettingsAgent.GetInstance().GetNewWindowsVersionFilter();
                // Version.Parse throws on an unparsable OS version string; the catch below turns
                // that into false, so the fallback reports no quiet time.
                return System.Version.Parse(DeviceInformation.Device.Os.OsFullVersion) >= versionFilter;
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "Exception while IsNewWindowsSystem. ErrMsg: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// A missing or non-numeric value gives 0, which is below any positive limit, so a new OS
        /// counts as quiet.
        /// </summary>
        private int GetOobeTimeCount()
        {
            try
            {
                var regHelper = new RegistryHelper();
                return int.Parse(regHelper.QueryValue(OobeTimeCountRegKey, OobeTimeCountValueName, true));
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "Exception while GetOobeTimeCount. ErrMsg: " + ex.Message);
            }
            return 0;
        }
        
        /// <summary>
        /// The fallback of 1 makes the limit equal to the quiet minutes. With every value missing,
        /// that is 0 &lt; 60/1, which is quiet.
        /// </summary>
        private int GetOobeTimeCountInterval()
        {
            try
            {
                var regHelper = new RegistryHelper();
                return int.Parse(regHelper.QueryValue(OobeTimeCountRegKey, OobeTimeCountIntervalValueName, true));
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "Exception while GetOobeTimeCount. ErrMsg: " + ex.Message);
                return 1;
            }
        }
        /// <summary>
        /// Falls back to 60 when the value is missing or not numeric.
        /// </summary>
        private int GetQuietPeriodMinutes()
        {
            try
            {
                var regHelper = new RegistryHelper();
                return int.Parse(regHelper.QueryValue(OobeTimeCountRegKey, QuietPeriodMinutesValueName, true));
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "Exception while GetOobeTimeCount. ErrMsg: " + ex.Message);
                return 60;//default quiet period is 60(minutes)
            }
        }

        /// <summary>
        /// Each message is queued only if its stored resources resolve against the machine
        /// information. A message whose resolution returns false keeps WasQueued false and any
        /// earlier description.
        /// </summary>
        private async Task QueueAndDisplayMessagesAsync(IEnumerable<Message> allowedMessages, List<MessageResult> messageResultList, bool shouldWait , CancellationToken cancelToken)
        {
            if (allowedMessages == null || !allowedMessages.Any())
            {
                return;
            }

            // Machine information is fetched once per batch and shared by every message's resource
            // resolution.
            var machineInformation = await _systemInfoAgent.GetSystemInformationAsync().ConfigureAwait(false);

            var queueAgent = QueueAgent.GetInstance();

            foreach (var message in allowedMessages)
            {
                try
                {
                    // A fresh repository per message; a failure for one message is logged and the
                    // loop moves on to the next.
                    var msgRepo = new MessageResourceRepository();
                    if (MessageResourceModifier.ResolveResource(msgRepo.GetResource(message.Id), message, machineInformation))
                    {
                        var bwasQueued = queueAgent.AddToQueue(message);
                        // An entry exists here because RecordMessageInstallHistory created one for
                        // every requested message.
                        var messageResult = messageResultList.Find((x) => (x.Id == message.Id));
                        messageResult.WasQueued = bwasQueued;
                        messageResult.Description = bwasQueued
                            ? "Message successfully added to queue"
                            : "Message was not added to queue";
                        Logger.Log(Logger.LogSeverity.Information, $"Message {messageResult.Id} was queued? {messageResult.WasQueued}");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, $"Exception resolving resources for the following allowed message {message?.Id}");
                }
            }
            Logger.Log(Logger.LogSeverity.Information, $"MessagingEngine: shouldWait value is {shouldWait}");
            // The bulk path awaits dispatch. The single-request path starts dispatch without
            // awaiting it, so its result reflects queueing, not display.
            if (shouldWait == true)
            { 
                await queueAgent.DispatchAsync(cancelToken);
            }
            else
            {
                queueAgent.DispatchAsync(cancelToken);
            }
        }

        /// <summary>
        /// Makes the schedule match the given list. Scheduled ids absent from it are removed, then
        /// each listed message is added with the current local time. An empty list removes every
        /// entry, while null returns before touching the schedule.
        /// </summary>
        private void UpdateMessageSchedule(IEnumerable<Message> messagesToSchedule)
        {
            if (messagesToSchedule == null || !messagesToSchedule.Any())
            {
                Logger.Log(Logger.LogSeverity.Warning, "MessagingEngine: Unable to retrieve any messages");
                if (messagesToSchedule == null)
                {
                    return;
                }
            }

            var scheduledMessageList = _scheduleAgent.GetAllScheduled()?.ToList();

            if (scheduledMessageList != null)
            {
                //cleanup
                foreach (var messageToRemove in scheduledMessageList.Where(m => !messagesToSchedule.Any(x => Guid.Empty != x.Id && x.Id == m.MessageId)).ToList())
                {
                    try
                    {
                        var resultRemoved = _scheduleAgent.RemoveFromSchedule(messageToRemove.MessageId);
                        Logger.Log(resultRemoved ? Logger.LogSeverity.Information : Logger.LogSeverity.Error, $"MessagingEngine: Message {messageToRemove.MessageId} was scheduled, but not applicable.  Will remove from schedule.  Result: {resultRemoved}");
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(ex, $"MessagingEngine: Exception while removing from schedule message {messageToRemove.MessageId}");
                    }
                }
            }

            foreach (var message in messagesToSchedule.ToList())
            {
                try
                {
                    _scheduleAgent.AddToSchedule(message.Id, DateTime.Now);
                 }
                catch (Exception ex)
                {
                    Logger.Log(ex, $"MessagingEngine: Exception while adding to schedule message {message.Id}");
                }
            }
        }

        /// <summary>
        /// Evaluation results feed the information table and the schedule, and the messages
        /// returned are then read back from the schedule.
        /// </summary>
        private async Task<IEnumerable<Message>> FilterMessagesAsync(IEnumerable<Message> requestedMessageList, bool isRequestRequired, List<MessageResult> messageResultList)
        {
            //Filter messages...
            var filteredModifiedMessages = await FilterMessagesBasedOnConditions(requestedMessageList, isRequestRequired, messageResultList).ConfigureAwait(false);
            UpdateMessageTable(filteredModifiedMessages);

            UpdateMessageSchedule(filteredModifiedMessages);

            // Because UpdateMessageSchedule has just rewritten the schedule, this yields the
            // messages that passed evaluation. If removing an entry failed, a stale id that is
            // still in the requested list is returned as well.
            var modifiedMessagesToProcess = GetScheduledMessages(requestedMessageList);
            Logger.Log(Logger.LogSeverity.Information,
                        $"MessagingEngine: total allowed messages : {modifiedMessagesToProcess.Count()}");
            return modifiedMessagesToProcess;
        }

        /// <summary>
        /// Walks the schedule in the agent's order and maps each entry back to a message by id.
        /// Scheduled ids with no matching message are logged and skipped.
        /// </summary>
        private IEnumerable<Message> GetScheduledMessages(IEnumerable<Message> allMessages)
        {
            var scheduledMessageList = new List<Message>();

            if (allMessages == null || !allMessages.Any())
            {
                return scheduledMessageList;
            }

            //Get scheduled messages that are applicable
            foreach (var scheduledMessage in _scheduleAgent.GetAllScheduled())
            {
                var localMessage = allMessages.FirstOrDefault(m => m.Id == scheduledMessage.MessageId);
                if (null == localMessage)
                {
                    Logger.Log(Logger.LogSeverity.Error,
                        $"MessagingEngine: Unable to locate local message for scheduled message {scheduledMessage.MessageId}");
                    continue;
                }
                scheduledMessageList.Add(localMessage);
            }
            return scheduledMessageList;
        }

        private async Task<MessageRequestResult> ReceiveMessageAsync(Message message, CancellationToken cancelToken)
        {
            // Wraps the single message so it goes through the same pipeline. Requests are treated
            // as required, and dispatch is not awaited.
            var list = new List<Message> { message };
            var result = await FilterAndDisplayMessagesAsync(list, true, false, cancelToken).ConfigureAwait(false);

            MessageResult messageResult = result.FirstOrDefault(x => x.Id == message.Id);

            if (messageResult == null)
            {
                return ExceedQuantityLimit;
            }
            // "NULL" covers the case where no step wrote a description, for example a message that
            // passed evaluation but whose resources did not resolve.
            return new MessageRequestResult { Result = messageResult.WasQueued ? Result.Success : Result.Failed, Description = messageResult.Description ?? "NULL" };
        }

        /// <summary>
        /// Evaluates each message in input order and keeps only those with an overall Pass. Other
        /// results write their reason into the result entry; an exception drops the message and
        /// leaves its description unset.
        /// </summary>
        private async Task<IEnumerable<Message>> FilterMessagesBasedOnConditions(
            IEnumerable<Message> nonFilteredMessages, bool isRequestRequired, List<MessageResult> messageResultList)
        {
            var allowedMessages = new List<Message>();

            if (nonFilteredMessages == null)
            {
                return allowedMessages;
            }
            //Evaluate messages...
            foreach (var message in nonFilteredMessages)
            {
                try
                {
                    var evalResult = await _evaluationAgent.EvaluateMessageAsync(message, isRequestRequired).ConfigureAwait(false);

                    if (evalResult.OverallResult != EvaluationResult.Pass)
                    {
                        Logger.Log(Logger.LogSeverity.Information,
                            $"Message {message.Id}:{message.Title ?? "NULL"} is not applicable. Type: {evalResult.OverallResult}, reason: {evalResult.Reason}");

                        // Relies on the entry that RecordMessageInstallHistory created for this
                        // id.
                        messageResultList.Find((m) => m.Id == message.Id).Description = $"Result: {evalResult.OverallResult}, Description: {evalResult.Reason}";
                        continue;
                    }
                    allowedMessages.Add(message);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, $"MessagingEngine: Exception while processing message {message.Id}");
                }
            }

            return allowedMessages;
        }

        /// <summary>
        /// Adds a result entry for every message and records Installed only once per id. Later
        /// calls skip ids whose history already has an Installed transaction.
        /// </summary>
        private void RecordMessageInstallHistory(IEnumerable<Message> messages, List<MessageResult> messageResultList)
        {
            foreach (var message in messages)
            {
                messageResultList.Add(new MessageResult { Id = message.Id });
                // If the same id occurs twice in one call, it gets two result entries; later
                // lookups use Find, so only the first entry is updated.
                if (!_transactionAgent.GetHistory(message.Id).Any(h => h.Type == TransactionType.Installed))
                {
                    _transactionAgent.RecordTransaction(message.Id, TransactionType.Installed);
                }
            }
        }

        /// <summary>
        /// Writes one information row per applicable message. Per-message failures are logged and
        /// the remaining messages continue.
        /// </summary>
        private void UpdateMessageTable(IEnumerable<Message> applicableMessages)
        {
            if (applicableMessages == null || !applicableMessages.Any())
            {
                return;
            }

            //Update message table with just the information we need
            foreach (var message in applicableMessages)
            {
                try
                {
                    var item = new MessageInformationItem
                    {
                        MessageId = message.Id,
                        Priority = message.Priority,
                        FriendlyName = message.Title,
                        PreferenceType = message.Category,
                        Association = message.Association
                    };

                    var result = _informationRepository.AddToInformation(item);
                    Logger.Log(Logger.LogSeverity.Information,
                        result
                            ? $"MessagingEngine: Successfully added message: {message.Id} to information table"
                            : $"MessagingEngine:  Message: {message.Id} Not able to add to information table");
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, $"MessagingEngine: Exception while adding to message information table {message.Id}");
                }
            }
        }
    }
}
