/*
 * Holds messages waiting to be shown and feeds them one at a time to the notification agent.
 * AddToQueue records a Queued transaction and telemetry, then enqueues the message unless an equal
 * one is already queued or being shown. DispatchAsync reads the padding delay once and dequeues
 * into the shared current-message field. It evaluates each message, displays those that pass,
 * clears the field and waits the padding before the next. Two messages are equal when they have
 * the same id and the same template data, ignoring case.
 */
using GenericMessagingPlugin.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Utilities.Patterns.Ioc;
using GenericMessagingPlugin.Services.Repositories.Config;
using GenericMessagingPlugin.Shared;
using System.Globalization;
using System.Threading.Tasks;
using GenericMessagingPlugin.Services.Repositories.Transaction;
using GenericMessagingPlugin.Services.Evaluation;
using GenericMessagingPlugin.Shared.Telemetry;
using GenericMessagingPlugin.Services.Repositories.Preference;

namespace GenericMessagingPlugin.Services.Notify
{
    internal class QueueAgent
    {
        private static QueueAgent _instance;
        private IConfigAgent _configAgent;
        private PluginConfiguration _config;
        /// <summary>
        /// The message DispatchAsync has taken off the queue, or null between messages; AddToQueue
        /// compares against it so a message being shown is not queued again.
        /// </summary>
        private Message _displayingMsg;

        private readonly MultiNotificationAgent _notificationAgent;
        private readonly IMessageTransactionAgent _transactionAgent;
        private readonly IMessageEvaluationAgent _evaluationAgent;

        /// <summary>
        /// Concurrent queue that will contain all messages to be displayed in a FIFO manner.
        /// </summary>
        private readonly ConcurrentQueue<Message> _queue;

        public static QueueAgent GetInstance()
        {
            return _instance ?? (_instance = new QueueAgent());
        }

        private QueueAgent()
        {
            var container = InstanceContainer.GetInstance();
            this._queue = new ConcurrentQueue<Message>();
            this._notificationAgent = MultiNotificationAgent.GetInstance();
            this._transactionAgent = container.Resolve<IMessageTransactionAgent>();
            this._evaluationAgent = container.Resolve<IMessageEvaluationAgent>();
        }

        /// <summary>
        /// Returns false only for a null message. A duplicate still returns true and still records
        /// the Queued transaction and telemetry; it just isn't enqueued.
        /// </summary>
        public bool AddToQueue(Message message)
        {
            if (message == null)
            {
                return false;
            }

            this._transactionAgent.RecordTransaction(message.Id, TransactionType.Queued);

            if (!this.IsMsgQueued(message) && !this.IsMessageDisplaying(message))
            {
                this._queue.Enqueue(message);
            }

            // Telemetry metric Queued
            var telemetryEvent = EventFactory.CreateMessageActionEvent(message.Association, message.Id.ToString(), message.Title,
                EventFactory.Constants.ActionType.Queued);
            EventLogger.GetInstance().Log(telemetryEvent);

            return true;
        }

        private bool IsMsgQueued(Message message)
        {
            return this._queue.Any(msg => MessageEquals(msg, message));
        }

        private bool IsMessageDisplaying(Message message)
        {
            return MessageEquals(message, this._displayingMsg);
        }

        private bool MessageEquals(Message message, Message otherMessage)
        {
            try
            {
                if (message == null && otherMessage == null)
                {
                    return true;
                }

                if (message == null || otherMessage == null)
                {
                    return false;
                }

                if (message.Id != otherMessage.Id)
                {
                    return false;
                }

                
                // Template data is compared ignoring case; a null TemplateData on the first
                // message throws, which is caught below and treated as not equal.
                return message.TemplateData.Equals(otherMessage.TemplateData, StringComparison.InvariantCultureIgnoreCase);
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Warning, "Exception while MessageEquals. ErrMsg: " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Try to read the notification queue padding timespan from the config json
        /// </summary>
        /// <returns>TimeSpan that contains the delay that must be between each messages displayed in a queue.</returns>
        private async Task<TimeSpan> GetQueuePaddingTimeSpanAsync()
        {
            // Default value
            TimeSpan queuePaddingTimespan = new TimeSpan(0, 0, 1, 0);

            // The constructor arguments are days, hours, minutes and seconds, so the default is
            // one minute. The config value uses the d:h:mm:ss format, so "0:0:02:30" gives two
            // minutes thirty seconds. The default is kept when the config is null or anything
            // throws, but a failed TryParseExact writes TimeSpan.Zero into the variable through
            // its out parameter.
            try
            {
                // Lazy load the configuration
                if (this._config == null)
                {
                    // The config is fetched once and cached; if it comes back null, the fetch is
                    // tried again on the next call.
                    var container = InstanceContainer.GetInstance();
                    this._configAgent = container.Resolve<IConfigAgent>();
                    this._config = await this._configAgent.GetConfigurationAsync();
                }

                // Try to read the timespan string...
                if (this._config != null && TimeSpan.TryParseExact(this._config.Configuration.QueuePaddingTimespan, "d\\:h\\:mm\\:ss", CultureInfo.InvariantCulture, out queuePaddingTimespan))
                {
                    Logger.Log(Logger.LogSeverity.Debug, "QueueAgent: QueuePaddingTimespan successfully parsed!");
                }
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, "QueueAgent: Error while trying to parse QueuePaddingTimespan!", e);
            }
            return queuePaddingTimespan;
        }

        /// <summary>
        /// Method to continue to dequeue messages until the queue is empty and try to 
        /// display the messages.
        /// </summary>
        public async Task DispatchAsync(CancellationToken cancelToken)
        {
            // Read once per dispatch run and used between every pair of messages in it.
            TimeSpan queueTimespan = await GetQueuePaddingTimeSpanAsync();
            
            Logger.Log(Logger.LogSeverity.Debug, $"Queue padding time calculated: {queueTimespan}");

            // Dequeuing straight into the field makes the message visible to IsMessageDisplaying
            // while it is evaluated and shown. Cancellation is checked only here, before each
            // dequeue, so cancelToken does not cut short a running delay or display.
            while (!cancelToken.IsCancellationRequested && this._queue.TryDequeue(out this._displayingMsg))
            {
                // A null entry ends the whole run and leaves any later messages queued for the
                // next dispatch.
                if (this._displayingMsg == null)
                {
                    return;
                }
                
                // RequestRequired must be text that bool.Parse accepts, "true" or "false" in any
                // case; other text throws, and this method does not catch it.
                if ((await this._evaluationAgent.EvaluateMessageAsync(this._displayingMsg, bool.Parse(this._displayingMsg.RequestRequired))).OverallResult == EvaluationResult.Pass)
                {
                    Logger.Log(Logger.LogSeverity.Debug, $"Message {this._displayingMsg.Id} has passed message evaluation... attempting to display");
                    // Each display gets its own 30-second token, independent of cancelToken.
                    using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
                    {
                        await this._notificationAgent.DisplayItemAsync(this._displayingMsg, cts.Token);
                    }
                }
                else
                {
                    Logger.Log(Logger.LogSeverity.Debug, $"Message {this._displayingMsg.Id} has failed message evaluation, will not display it.");
                }

                this._displayingMsg = null;
                // The padding is waited after every message, shown or rejected and including the
                // last one, before the loop checks the queue again.
                await Task.Delay(queueTimespan);
            }
        }
    }
}
