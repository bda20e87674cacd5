using System;
using Evritra.Messaging.Desktop.Agent.Model;
using Evritra.Messaging.Desktop.Agent.Services;
using Evritra.Messaging.Desktop.Ui.Utilities.Mvvm;
using Evritra.Modern.Utilities.Services.Logging;
using GenericMessagingPlugin.Shared.Telemetry;

namespace Evritra.Messaging.Desktop.Ui.ViewModel.Messaging
{
    /// <summary>
    /// A button of the desktop message window: clicking it ends the message as clicked, with the plug-in and
    /// parameter the option names, logs the click and closes the window.
    /// </summary>
    public class OptionViewModel : ObservableObject
    {
        protected readonly Guid MessageId;
        protected readonly Option Option;
        protected readonly IMessageManager MessageManager;
        protected readonly string AppId;
        protected readonly string FriendlyName;
        protected readonly Action CloseAction;
        private RelayCommand _optionButtonCommand;

        public OptionViewModel(Guid messageId, Option option, IMessageManager messageManager, string appId, string friendlyName, Action closeAction)
        {
            MessageId = messageId;
            Option = option;
            MessageManager = messageManager;
            AppId = appId;
            FriendlyName = friendlyName;
            CloseAction = closeAction;
        }

        public string OptionTitle => Option?.Text;

        public RelayCommand OptionButtonCommand => _optionButtonCommand ?? (_optionButtonCommand = new RelayCommand(OnClick));

        protected virtual void OnClick()
        {
            SetResult(MessageManager.SetResult);
        }

        protected void SetResult(Action<Guid, DesktopResult> setResult)
        {
            try
            {
                setResult(MessageId, new DesktopResult
                {
                    DesktopDisplayResult = DesktopDisplayResult.Clicked,
                    EventPlugin = Option?.EventPlugin,
                    EventParamForPlugin = Option?.EventParamForPlugin
                });
                EventLogger.GetInstance().Log(EventFactory.CreateMessageClickedEvent(AppId, Convert.ToString(MessageId), FriendlyName, OptionTitle));
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Unable to report the option clicked");
            }
            CloseAction?.Invoke();
        }
    }
}
