using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Messaging.Desktop.Agent.Model;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Messaging.Desktop.Agent.Services
{
    public interface IMessageManager
    {
        DesktopMessage GetNextMessage();
        SLRecsMessage GetSLRecsNextMessage();
        void SetResult(Guid messageId, DesktopResult result);
        void SLRecsSetResult(Guid messageId, DesktopResult result);
    }

    /// <summary>
    /// Hands messages from the messaging plug-in to the desktop UI and the UI's results back. The UI registers
    /// WindowOpener (it opens a window on its UI thread for the kind of message given); the window takes its
    /// message with GetNextMessage/GetSLRecsNextMessage and ends it with SetResult/SLRecsSetResult.
    /// </summary>
    public class MessageManager : IMessageManager
    {
        private static readonly MessageManager _instance = new MessageManager();
        private readonly ConcurrentQueue<DesktopMessage> _messages = new ConcurrentQueue<DesktopMessage>();
        private readonly ConcurrentQueue<SLRecsMessage> _slRecsMessages = new ConcurrentQueue<SLRecsMessage>();
        private readonly ConcurrentDictionary<Guid, TaskCompletionSource<DesktopResult>> _pending = new ConcurrentDictionary<Guid, TaskCompletionSource<DesktopResult>>();

        public static MessageManager GetInstance()
        {
            return _instance;
        }

        /// <summary>Set by the desktop UI: opens the window for a message; false when it cannot.</summary>
        public Func<DesktopMessage, bool> WindowOpener { get; set; }

        /// <summary>Shows a message in the desktop UI and waits until the UI gives its result or the token ends the wait.</summary>
        public async Task<DesktopResult> DisplayAsync(DesktopMessage message, CancellationToken cancelToken)
        {
            var opener = WindowOpener ?? StartUi();
            if (opener == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "MessageManager: no desktop UI is running to show message " + message.Id);
                return new DesktopResult { DesktopDisplayResult = DesktopDisplayResult.Error };
            }
            var completion = new TaskCompletionSource<DesktopResult>();
            _pending[message.Id] = completion;
            if (message is SLRecsMessage slRecs)
                _slRecsMessages.Enqueue(slRecs);
            else
                _messages.Enqueue(message);
            try
            {
                if (!opener(message))
                    return new DesktopResult { DesktopDisplayResult = DesktopDisplayResult.Error };
                using (cancelToken.Register(() => completion.TrySetResult(new DesktopResult { DesktopDisplayResult = DesktopDisplayResult.TimedOut })))
                    return await completion.Task.ConfigureAwait(false);
            }
            finally
            {
                _pending.TryRemove(message.Id, out _);
            }
        }

        /// <summary>The desktop UI's assembly: its App registers WindowOpener on its own UI thread when it starts.</summary>
        public const string UiAssemblyName = "Evritra.Messaging.Desktop.Ui";
        private readonly object _startLock = new object();

        /// <summary>Starts the desktop UI's App on a thread of its own when none runs yet, and waits until it registers WindowOpener.</summary>
        private Func<DesktopMessage, bool> StartUi()
        {
            lock (_startLock)
            {
                if (WindowOpener != null)
                    return WindowOpener;
                try
                {
                    var appType = Assembly.Load(UiAssemblyName).GetType(UiAssemblyName + ".App", true);
                    var ended = new ManualResetEventSlim();
                    var thread = new Thread(() =>
                    {
                        try
                        {
                            var app = Activator.CreateInstance(appType);
                            appType.GetMethod("InitializeComponent").Invoke(app, null);
                            appType.GetMethod("Run", Type.EmptyTypes).Invoke(app, null);
                        }
                        catch (Exception e)
                        {
                            Logger.Log(e, "MessageManager: the desktop UI stopped");
                        }
                        ended.Set();
                    }) { IsBackground = true };
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                    SpinWait.SpinUntil(() => WindowOpener != null || ended.IsSet, TimeSpan.FromSeconds(30));
                }
                catch (Exception e)
                {
                    Logger.Log(e, "MessageManager: unable to start the desktop UI");
                }
                return WindowOpener;
            }
        }

        public DesktopMessage GetNextMessage()
        {
            return _messages.TryDequeue(out var message) ? message : null;
        }

        public SLRecsMessage GetSLRecsNextMessage()
        {
            return _slRecsMessages.TryDequeue(out var message) ? message : null;
        }

        public void SetResult(Guid messageId, DesktopResult result)
        {
            if (_pending.TryGetValue(messageId, out var completion))
                completion.TrySetResult(result);
        }

        public void SLRecsSetResult(Guid messageId, DesktopResult result)
        {
            SetResult(messageId, result);
        }
    }
}
