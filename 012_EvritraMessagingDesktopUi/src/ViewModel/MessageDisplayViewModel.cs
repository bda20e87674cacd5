/*
 * Supplies the bound text, expander and option buttons for one pop-up message. InitializeAsync
 * first reads machine information and keeps its locale when it is not blank. ProcessMessages then
 * pulls the next message from the message manager, copies its fields into properties and builds
 * one OptionViewModel per option. Each option gets CloseAction, so choosing it can close the
 * owning window. Once the fields are set, a critical pop-up display event is logged. Every
 * property setter raises PropertyChanged only when the value actually changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Evritra.Messaging.Desktop.Agent.Services;
using Evritra.Messaging.Desktop.Ui.Services;
using Evritra.Messaging.Desktop.Ui.Utilities.Mvvm;
using Evritra.Messaging.Desktop.Ui.ViewModel.Messaging;
using Evritra.Modern.CoreTypes.Contracts.SystemInformation;
using Evritra.Modern.Utilities.Services.Logging;
using GenericMessagingPlugin.Shared.Telemetry;


namespace Evritra.Messaging.Desktop.Ui.ViewModel
{
    public class MessageDisplayViewModel : ObservableObject
    {
        private readonly IMessageManager _messageManager;
        private readonly IMachineInformationAgent _machineInfoAgent;
        /// <summary>
        /// This is the window that CloseAction closes. It may be null, in which case closing is
        /// skipped.
        /// </summary>
        private readonly Window _window;
        private readonly StringLoader _stringLoader;

        private string _header;
        private string _subheader;
        private string _description;
        private ObservableCollection<OptionViewModel> _optionList;
        private bool _isExpanderContentVisible;
        private string _expanderContent;
        private string _expanderHeaderText;
        private string _title;
        private bool _isExpanderVisible;
        private string _languageCode;

        public MessageDisplayViewModel(IMessageManager messageManager, IMachineInformationAgent machineInfoAgent, Window window)
        {
            _messageManager = messageManager;
            _machineInfoAgent = machineInfoAgent;
            // Created here so ProcessMessages can append to it without a null check, and so the
            // binding sees a collection from the start.
            OptionList = new ObservableCollection<OptionViewModel>();
            // The default is already false, so this raises no change notification.
            IsExpanderContentVisible = false;
            _window = window;
            _stringLoader = StringLoader.GetInstance();
        }

        public string Header
        {
            get => _header;

            set
            {
                if (_header != value)
                {
                    _header = value;
                    RaisePropertyChanged("Header");
                }
            }
        }

        public string Subheader
        {
            get => _subheader;

            set
            {
                if (_subheader != value)
                {
                    _subheader = value;
                    RaisePropertyChanged("Subheader");
                }
            }
        }

        public string Description
        {
            get => _description;

            set
            {
                if (_description != value)
                {
                    _description = value;
                    RaisePropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Replacing the collection raises an OptionList change so the ItemsControl rebinds. Adding
        /// items relies on the collection's own notifications.
        /// </summary>
        public ObservableCollection<OptionViewModel> OptionList
        {
            get => _optionList;

            set
            {
                if (_optionList != value)
                {
                    _optionList = value;
                    RaisePropertyChanged("OptionList");
                }
            }
        }

        public bool IsExpanderContentVisible
        {
            get => _isExpanderContentVisible;

            set
            {
                if (_isExpanderContentVisible != value)
                {
                    _isExpanderContentVisible = value;
                    RaisePropertyChanged("IsExpanderContentVisible");
                }
            }
        }

        public RelayCommand ExpandedCommnad { get; set; }

        public RelayCommand CollapsedCommand { get; set; }

        public string ExpanderContent
        {
            get => _expanderContent;

            set
            {
                if (_expanderContent != value)
                {
                    _expanderContent = value;
                    RaisePropertyChanged("ExpanderContent");
                    // The visibility flag follows the content: null or empty content gives false,
                    // and anything else gives true. It is set through IsExpanderVisible so the
                    // change is notified.
                    if (!string.IsNullOrEmpty(_expanderContent))
                    {
                        IsExpanderVisible = true;
                    }
                    else
                    {
                        IsExpanderVisible = false;
                    }
                }
            }
        }

        public string ExpanderHeaderText
        {
            get => _expanderHeaderText;

            set
            {
                if (_expanderHeaderText != value)
                {
                    _expanderHeaderText = value;
                    RaisePropertyChanged("ExpanderHeaderText");
                }
            }
        }
        public string Title
        {
            get => _title;

            set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged("Title");
                }
            }
        }

        public bool IsExpanderVisible
        {
            get => _isExpanderVisible;
            set
            {
                if (_isExpanderVisible != value)
                {
                    _isExpanderVisible = value;
                    RaisePropertyChanged("IsExpanderVisible");
                }
            }
        }


        public async Task InitializeAsync()
        {
            // Awaited before ProcessMessages, so the locale is stored before any message fields
            // are set.
            MachineInformation machineinfo = await _machineInfoAgent.GetSystemInformationAsync();

            // A null result or a blank locale leaves _languageCode unchanged.
            if (machineinfo != null && !string.IsNullOrWhiteSpace(machineinfo.Locale))
            {
                _languageCode = machineinfo.Locale;
            }
            ProcessMessages();
        }
        public void ProcessMessages()
        {
            // Null means no message is waiting. In that case nothing is shown and no display event
            // is logged.
            var desktopMessage = _messageManager.GetNextMessage();
            if (desktopMessage != null)
            {
                Header = desktopMessage.Header;
                Subheader = desktopMessage.Subheader;
                Description = desktopMessage.Description;
                Title = desktopMessage.Title;
                ExpanderContent = desktopMessage.LearnMoreDescription;
                // The expander header comes from localised resources, not from the message.
                ExpanderHeaderText = _stringLoader.GetString("ExpanderHeaderText");


                // Options are appended to the existing list rather than replacing it, so a second
                // call would add its buttons after the first message's buttons.
                if (desktopMessage.OptionList.Any())
                {
                    foreach (var mdOption in desktopMessage.OptionList)
                    {
                        // Each option receives the message Id, AppId, FriendlyName, the manager
                        // and CloseAction; CloseAction lets it close this window.
                        var optionVm = new OptionViewModel(desktopMessage.Id, mdOption, _messageManager, desktopMessage.AppId, desktopMessage.FriendlyName, CloseAction);
                        OptionList.Add(optionVm);
                    }
                }

                // Logged after the properties are set, once per message shown. The Id is passed as
                // a string.
                MessagingEvent metric = EventFactory.CreateCriticalPopupDisplayEvent(desktopMessage.AppId, Convert.ToString(desktopMessage.Id), desktopMessage.FriendlyName);
                EventLogger.GetInstance().Log(metric);
            }
        }

        private void CloseAction()
        {
            try
            {
                // Close runs before the log line. If Close throws, the info log is skipped and the
                // exception is logged below instead.
                if (_window != null)
                {
                    _window.Close();
                    Logger.Log(Logger.LogSeverity.Info, "Closing GUI window");
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Exception occured while trying to close window");
            }
        }
    }

}
