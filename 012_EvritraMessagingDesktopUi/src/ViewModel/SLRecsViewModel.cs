/*
 * Drives a one- or two-page recommendation dialog. ProcessMessages pulls the next message from the
 * message manager, copies its page texts, links and options into bindable properties, and wraps
 * each option in an SLRecsOptionViewModel that is handed CloseAction so it can close the window.
 * Initialize must run before any status report, because the reports read FriendlyName and
 * pageNumber, which ProcessMessages fills in. The page shown is kept in IsPageOne and pageNumber;
 * the registry sets it at load, and a click on a page-one option changes it. CloseAction clears
 * IsUICloseClicked, so SendUIDismissedStatus records a user dismissal only when the window was
 * closed some other way, while a timeout event from the plugin lifetime singleton sends a timeout
 * status and closes the window on its dispatcher.
 */
using GenericMessagingPlugin.Shared;
using GenericMessagingPlugin.Shared.SLRecs;
using GenericMessagingPlugin.Shared.Telemetry;
using Evritra.Messaging.Desktop.Agent.Model;
using Evritra.Messaging.Desktop.Agent.Services;
using Evritra.Messaging.Desktop.Ui.Utilities;
using Evritra.Messaging.Desktop.Ui.Utilities.Mvvm;
using Evritra.Messaging.Desktop.Ui.Services;
using Evritra.Messaging.Desktop.Ui.ViewModel.Messaging;
using Evritra.Modern.Utilities.Services.Logging;
using SLRecs;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Diagnostics = System.Diagnostics;

namespace Evritra.Messaging.Desktop.Ui.ViewModel
{
    public class SLRecsViewModel : ObservableObject
    {
        /// <summary>
        /// Current page as a number, 1 or 2, kept in step with IsPageOne; for the two-page message
        /// it is appended as a suffix to every status string, e.g. "Displayed.2" when page two
        /// opened first.
        /// </summary>
        int pageNumber = 1;
        /// <summary>
        /// Backs IsSLRecsChecked; it starts true, so the bound checkbox begins checked.
        /// </summary>
        private bool _IsSLRecsChecked = true;
        /// <summary>
        /// Process-wide singleton whose systemTimeOutHandle event triggers SendUITimeOutStatus.
        /// </summary>
        private PluginLifetimeManager _pluginLifetimeManager;
        /// <summary>
        /// Pack URI of an image embedded in this assembly's Assets folder, used as the preview
        /// image for a one-page message whose own image address is null or empty.
        /// </summary>
        const string _defaultBingUri = "pack://application:,,,/Evritra.Messaging.Desktop.Ui;component/Assets/bing.png";
        /// <summary>
        /// Each command field is filled lazily by its property getter and then reused, so bindings
        /// always receive the same command instance.
        /// </summary>
        private RelayCommand _openVantageClickCommand;
        private RelayCommand _hyperLinkClickCommand1;
        /// <summary>
        /// Backs HyperLinkClickCommand2 even though its name carries no number.
        /// </summary>
        private RelayCommand _hyperLinkClickCommand;
        private RelayCommand _hyperLinkClickCommand3;
        private string _browserOptionText;
        private string _userAcceptanceText;
        private string _title;
        private string _checkBoxText;
        private string _checkBoxMiddleText;
        private string _checkBoxEndText;
        private string _hyperLinkText3;
        private string _hyperLinkAddress1;
        private string _hyperLinkAddress2;
        private string _hyperLinkAddress3;
        private bool _isHyperLink3Visible;
        private readonly IMessageManager _messageManager;
        private readonly IMachineInformationAgent _machineInfoAgent;
        /// <summary>
        /// Window this view model controls; it may be null, in which case CloseAction does nothing
        /// and the timeout subscription is never removed.
        /// </summary>
        private readonly Window _window;
        /// <summary>
        /// Singleton registry, read once in ProcessMessages to choose which page of a two-page
        /// message opens first.
        /// </summary>
        private SLRecsRegistry _slRecsRegistry;
        private bool _isPageOne;
        private ObservableCollection<SLRecsOptionViewModel> _pageOneOptionList;
        private ObservableCollection<SLRecsOptionViewModel> _pageTwoOptionList;
        private string _pageTwoDescriptionTwo;
        private string _pageTwoDescription;
        private string _pageTwoHeader;
        private string _pageOneHeader;
        private string _pageOneDescription;
        private string _pageOneDescriptionTwo;
        private bool _issPreviewURLExists;
        private string _previewimageURL;
        private string _imageCaption;
        private string _friendlyName;
        private Thickness _gridMargin;
        /// <summary>
        /// Raised from the IsPageOne setter each time it changes to false, that is whenever the
        /// dialog switches to page two.
        /// </summary>
        public delegate void ButtonFocusHandler();
        public event ButtonFocusHandler ButtonFocusHandle;
        public delegate void ShowPreviewImageHandler();
        /// <summary>
        /// Raised from the PreviewImageURL setter whenever a new non-empty URL is stored, before
        /// that property's change notification.
        /// </summary>
        public event ShowPreviewImageHandler ShowImageHandle;
        /// <summary>
        /// Starts true and is cleared only by CloseAction; SendUIDismissedStatus records a user
        /// dismissal only while it is still true, so a close made by code is not recorded as the
        /// user's.
        /// </summary>
        private bool _isUICloseClicked = true;
        /// <summary>
        /// The option lists are created empty here so ProcessMessages can append to them without
        /// null checks; no message is read until Initialize or ProcessMessages is called.
        /// </summary>
        public SLRecsViewModel(IMessageManager messageManager, IMachineInformationAgent machineInformationAgent, Window window)
        {

            _messageManager = messageManager;
            _machineInfoAgent = machineInformationAgent;
            PageOneOptionList = new ObservableCollection<SLRecsOptionViewModel>();
            PageTwoOptionList = new ObservableCollection<SLRecsOptionViewModel>();
            _window = window;
            _slRecsRegistry = SLRecsRegistry.GetInstance();
            _pluginLifetimeManager = PluginLifetimeManager.GetInstance();
            // Subscribing to the singleton's event keeps this instance reachable from it until the
            // handler is removed.
            _pluginLifetimeManager.systemTimeOutHandle += SendUITimeOutStatus;
            // The handler is removed when the window closes, so a later timeout does not reach a
            // closed dialog; with a null window it stays subscribed, and SendUITimeOutStatus would
            // fail at the dispatcher call and only log the exception.
            if (_window != null)
                _window.Closed += (sender, e) => _pluginLifetimeManager.systemTimeOutHandle -= SendUITimeOutStatus;
        }

       
        /// <summary>
        /// Each bindable property in this class stores the value and raises a change notification
        /// only when it differs, so assigning the same value again fires no update.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged("Title");
                }
            }
        }

        public bool IsUICloseClicked
        {
            get { return _isUICloseClicked; }
            set
            {
                if (_isUICloseClicked != value)
                {
                    _isUICloseClicked = value;
                    RaisePropertyChanged("IsUICloseClicked");
                }
            }
        }
     
        private string _hyperLinkText1;
        private string _hyperLinkText2;
        private string _finishText;
        private string _openVantage;

        /// <summary>
        /// Page-one texts are set only for the two-page message; the one-page branch fills only the
        /// page-two properties.
        /// </summary>
        public string PageOneHeader
        {
            get { return _pageOneHeader; }
            set
            {
                if (_pageOneHeader != value)
                {
                    _pageOneHeader = value;
                    RaisePropertyChanged("PageOneHeader");
                }
            }
        }

        public  string PageOneDescription
        {
            get { return _pageOneDescription; }
            set
            {
                if (_pageOneDescription != value)
                {
                    _pageOneDescription = value;
                    RaisePropertyChanged("PageOneDescription");
                }
            }
        }

        public string PageOneDescriptionTwo
        {
            get { return _pageOneDescriptionTwo; }
            set
            {
                if (_pageOneDescriptionTwo != value)
                {
                    _pageOneDescriptionTwo = value;
                    RaisePropertyChanged("PageOneDescriptionTwo");
                }
            }
        }

        /// <summary>
        /// Page-two texts are filled in both branches; for a one-page message they hold the content
        /// of the message's PageTwo.
        /// </summary>
        public string PageTwoHeader
        {
            get { return _pageTwoHeader; }
            set
            {
                if (_pageTwoHeader != value)
                {
                    _pageTwoHeader = value;
                    RaisePropertyChanged("PageTwoHeader");
                }
            }
        }

        public string  PageTwoDescription
        {
            get { return _pageTwoDescription; }
            set
            {
                if (_pageTwoDescription != value)
                {
                    _pageTwoDescription = value;
                    RaisePropertyChanged("PageTwoDescription");
                }
            }
        }

        public string PageTwoDescriptionTwo
        {
            get { return _pageTwoDescriptionTwo; }
            set
            {
                if (_pageTwoDescriptionTwo != value)
                {
                    _pageTwoDescriptionTwo = value;
                    RaisePropertyChanged("PageTwoDescriptionTwo");
                }
            }
        }

        /// <summary>
        /// Text of the description link, taken from the page's HyperlinkDescriptionText; the
        /// address it opens is held in Protocol.
        /// </summary>
        public string OpenVantage
        {
            get { return _openVantage; }
            set
            {
                if (_openVantage != value)
                {
                    _openVantage = value;
                    RaisePropertyChanged("OpenVantage");
                }
            }
        }

        /// <summary>
        /// Text before the {0} marker of the checkbox accompanying text, trimmed.
        /// </summary>
        public string CheckBoxText
        {
            get { return _checkBoxText; }
            set
            {
                if (_checkBoxText != value)
                {
                    _checkBoxText = value;
                    RaisePropertyChanged("CheckBoxText");
                }
            }
        }

        /// <summary>
        /// Text between {0} and {2}, or between {0} and {1} when there is no {2}; it is set only
        /// when {1} is present.
        /// </summary>
        public string CheckBoxMiddleText
        {
            get { return _checkBoxMiddleText; }
            set
            {
                if (_checkBoxMiddleText != value)
                {
                    _checkBoxMiddleText = value;
                    RaisePropertyChanged("CheckBoxMiddleText");
                }
            }
        }

        /// <summary>
        /// Text after the {2} marker, trimmed.
        /// </summary>
        public string CheckBoxEndText
        {
            get { return _checkBoxEndText; }
            set
            {
                if (_checkBoxEndText != value)
                {
                    _checkBoxEndText = value;
                    RaisePropertyChanged("CheckBoxEndText");
                }
            }
        }

        /// <summary>
        /// Holds the whole accompanying text as received, markers included.
        /// </summary>
        public string UserAcceptanceText
        {
            get { return _userAcceptanceText; }
            set
            {
                if (_userAcceptanceText != value)
                {
                    _userAcceptanceText = value;
                    RaisePropertyChanged("UserAcceptanceText");
                }
            }
        }

        public string HyperLinkText1
        {
            get { return _hyperLinkText1; }
            set
            {
                if (_hyperLinkText1 != value)
                {
                    _hyperLinkText1 = value;
                    RaisePropertyChanged("HyperLinkText1");
                }
            }
        }

        public string HyperLinkText2
        {
            get { return _hyperLinkText2; }
            set
            {
                if (_hyperLinkText2 != value)
                {
                    _hyperLinkText2 = value;
                    RaisePropertyChanged("HyperLinkText2");
                }
            }
        }

        /// <summary>
        /// Set only when the page supplies a third link text other than the single underscore.
        /// </summary>
        public string HyperLinkText3
        {
            get { return _hyperLinkText3; }
            set
            {
                if (_hyperLinkText3 != value)
                {
                    _hyperLinkText3 = value;
                    RaisePropertyChanged("HyperLinkText3");
                }
            }
        }

        public string HyperLinkAddress1
        {
            get { return _hyperLinkAddress1; }
            set
            {
                if (_hyperLinkAddress1 != value)
                {
                    _hyperLinkAddress1 = value;
                    RaisePropertyChanged("HyperLinkAddress1");
                }
            }
        }

        public string HyperLinkAddress2
        {
            get { return _hyperLinkAddress2; }
            set
            {
                if (_hyperLinkAddress2 != value)
                {
                    _hyperLinkAddress2 = value;
                    RaisePropertyChanged("HyperLinkAddress2");
                }
            }
        }

        public string HyperLinkAddress3
        {
            get { return _hyperLinkAddress3; }
            set
            {
                if (_hyperLinkAddress3 != value)
                {
                    _hyperLinkAddress3 = value;
                    RaisePropertyChanged("HyperLinkAddress3");
                }
            }
        }

        public string FinishText
        {
            get { return _finishText; }
            set
            {
                if (_finishText != value)
                {
                    _finishText = value;
                    RaisePropertyChanged("FinishText");
                }
            }
        }

        public string BrowserOptionText
        {
            get { return _browserOptionText; }
            set
            {
                if (_browserOptionText != value)
                {
                    _browserOptionText = value;
                    RaisePropertyChanged("BrowserOptionText");
                }
            }
        }

        public bool IsSLRecsChecked
        {
            get { return _IsSLRecsChecked; }
            set
            {
                if (_IsSLRecsChecked != value)
                {
                    _IsSLRecsChecked = value;
                    RaisePropertyChanged("IsSLRecsChecked");
                }
            }
        }

        /// <summary>
        /// Turned on together with HyperLinkText3 and never turned off by this class, so it stays
        /// true once a third link text has been set.
        /// </summary>
        public bool IsHyperLink3Visible
        {
            get
            {
                return _isHyperLink3Visible;
            }
            set
            {
                if (_isHyperLink3Visible != value)
                {
                    _isHyperLink3Visible = value;
                    RaisePropertyChanged("IsHyperLink3Visible");
                }
            }
        }

        /// <summary>
        /// True while page one is shown. A change to false raises the notification and then
        /// ButtonFocusHandle; a change to true raises nothing extra.
        /// </summary>
        public bool IsPageOne
        {
            get { return _isPageOne; }
            set
            {
                if (_isPageOne != value)
                {
                    _isPageOne = value;
                    RaisePropertyChanged("IsPageOne");
                    if(!_isPageOne)
                    {
                        ButtonFocusHandle?.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// A non-empty value also sets IsPreviewURLExists and raises ShowImageHandle; setting null
        /// or empty leaves IsPreviewURLExists as it was.
        /// </summary>
        public string PreviewImageURL
        {
            get { return _previewimageURL; }
            set
            {
                if (_previewimageURL != value)
                {
                    _previewimageURL = value;
                    if(!string.IsNullOrEmpty(_previewimageURL))
                    {
                        IsPreviewURLExists = true;                        
                        // Handlers already read the new URL through the property, but bindings
                        // have not yet been notified of it.
                        ShowImageHandle?.Invoke();
                    }
                    RaisePropertyChanged("PreviewImageURL");
                }
            }
        }

        /// <summary>
        /// Only ever set to true by this class, from the PreviewImageURL setter.
        /// </summary>
        public bool IsPreviewURLExists
        {
            get { return _issPreviewURLExists; }
            set
            {
                if (_issPreviewURLExists != value)
                {
                    _issPreviewURLExists = value;
                    RaisePropertyChanged("IsPreviewURLExists");
                }
            }
        }

        public string ImageCaption
        {
            get { return _imageCaption; }
            set
            {
                if (_imageCaption != value)
                {
                    _imageCaption = value;
                    RaisePropertyChanged("ImageCaption");
                }
            }
        }

        public string FriendlyName
        {
            get { return _friendlyName; }
            set
            {
                if (_friendlyName != value)
                {
                    _friendlyName = value;
                    RaisePropertyChanged("FriendlyName");
                }
            }
        }

        /// <summary>
        /// ProcessMessages appends to this list rather than replacing it, so a second call adds the
        /// next message's options after those already shown.
        /// </summary>
        public ObservableCollection<SLRecsOptionViewModel> PageOneOptionList
        {
            get { return _pageOneOptionList; }
            set
            {
                if (_pageOneOptionList != value)
                {
                    _pageOneOptionList = value;
                    RaisePropertyChanged("PageOneOptionList");
                }
            }
        }

        public ObservableCollection<SLRecsOptionViewModel> PageTwoOptionList
        {
            get { return _pageTwoOptionList; }
            set
            {
                if (_pageTwoOptionList != value)
                {
                    _pageTwoOptionList = value;
                    RaisePropertyChanged("PageTwoOptionList");
                }
            }
        }

        /// <summary>
        /// Address launched by OpenVantageClickCommand, taken from the HyperlinkDescriptionAddress
        /// of the page whose content is shown.
        /// </summary>
        public string  Protocol
        {
            get;
            private set;

        }

        /// <summary>
        /// Id of the processed message; SendUIDismissedStatus passes it to the message manager to
        /// record the result, and it keeps its default until ProcessMessages finds a message.
        /// </summary>
        public Guid MessageID
        {
            get;
            private set;
        }

        /// <summary>
        /// Order matters, because SendUIShownStatus reads FriendlyName and pageNumber as
        /// ProcessMessages set them. If no message was available, FriendlyName is still null, the
        /// Equals call throws inside the try, and the shown status is only logged as an exception.
        /// </summary>
        public void Initialize()
        {

            ProcessMessages();
            SendUIShownStatus();
        }
        /// <summary>
        /// Takes the next message and maps it by friendly name, compared case-insensitively: the
        /// two-page name fills both pages, and the two one-page names fill only the page-two
        /// properties. A message whose name matches neither leaves every property untouched but is
        /// still logged as displayed, and a null message does nothing at all.
        /// </summary>
        public void ProcessMessages()
        {
            SLRecsMessage slRecsMsg = _messageManager.GetSLRecsNextMessage();
            if (slRecsMsg != null)
            {
                MessagingEvent loggingEvent;

                // Two-page layout: both pages keep their own content, and the registry decides
                // which one opens first.
                if(slRecsMsg.FriendlyName.Equals("Vantage.SLRecs", StringComparison.OrdinalIgnoreCase))
                {
                    // Null, empty or "PageOne" in any case opens page one; any other value opens
                    // page two.
                    string pagetoLoad = _slRecsRegistry.GetPageToLoad();
                    if (string.IsNullOrEmpty(pagetoLoad) || (pagetoLoad.Equals("PageOne",StringComparison.OrdinalIgnoreCase)))
                    {
                        IsPageOne = true;
                        pageNumber = 1;
                    }
                    else
                    {
                        IsPageOne = false;
                        pageNumber = 2;
                    }
                    Page pageOne = slRecsMsg.PageOne;
                    Page pageTwo = slRecsMsg.PageTwo;
                    FriendlyName = slRecsMsg.FriendlyName;
                    MessageID = slRecsMsg.Id;
                    Title = slRecsMsg.Title;
                    PageOneHeader = pageOne?.Header;
                    PageOneDescription = pageOne?.Description;
                    PageOneDescriptionTwo = pageOne?.DescriptionTwo;

                    // Options are built only when page one exists and its OptionList has at least
                    // one entry; the views are then created from the message's PageOneOptionList.
                    if (pageOne != null && pageOne.OptionList.Any())
                    {
                        foreach (var slRecsMsgPageOneOption in slRecsMsg.PageOneOptionList)
                        {
                            // Each option gets the message id, app id and friendly name, plus
                            // CloseAction so it can close this window.
                            SLRecsOptionViewModel pageOneOption = new SLRecsOptionViewModel(
                                slRecsMsg.Id, 
                                slRecsMsgPageOneOption, 
                                _messageManager, 
                                slRecsMsg.AppId, 
                                slRecsMsg.FriendlyName, 
                                CloseAction
                            );
                            PageOneOptionList.Add(pageOneOption);
                            // Only page-one options subscribe to ClickHandle; clicking one
                            // switches the dialog to page two through ShowHidePage.
                            pageOneOption.ClickHandle += ShowHidePage;

                        }
                    }
                    
                    PageTwoHeader = pageTwo?.Header;
                    PageTwoDescription = pageTwo?.Description;
                    PageTwoDescriptionTwo = pageTwo?.DescriptionTwo;
                    if (pageTwo != null && pageTwo.OptionList.Any())
                    {
                        foreach (var slRecsMsgPageTwooption in slRecsMsg.PageTwoOptionList)
                        {
                            SLRecsOptionViewModel pageTwoOption = new SLRecsOptionViewModel(
                                slRecsMsg.Id, 
                                slRecsMsgPageTwooption, 
                                _messageManager, 
                                slRecsMsg.AppId, 
                                slRecsMsg.FriendlyName, 
                                CloseAction );
                            // Page-two options are not subscribed to ClickHandle, so clicking them
                            // leaves the page unchanged.
                            PageTwoOptionList.Add(pageTwoOption);
                        }
                    }

                    //setting the checkbox text and hyperlink text separately out of checkbox accompanying text

                    var s = pageTwo?.CheckBoxAccompanyingText;
                    // Splits the accompanying text at its {0}, {1} and {2} markers. For "Agree {0}
                    // and {1} then {2} end", index0 = 6, index1 = 14 and index2 = 23, so
                    // CheckBoxText = "Agree", CheckBoxMiddleText = Substring(9, 14) trimmed to
                    // "and {1} then", and CheckBoxEndText = "end". For "Agree {0} and {1}" the
                    // middle is Substring(9, 5), trimmed to "and", and the end text is not set.
                    if (!string.IsNullOrEmpty(s))
                    {
                        int index0 = s.IndexOf("{0}");
                        int index1 = s.IndexOf("{1}");
                        int index2 = s.IndexOf("{2}");

                        // Requires {0}; once index0 is a valid position the Length test always
                        // holds.
                        if (s.Length > index0 && index0 >= 0)
                        {
                            CheckBoxText = (s.Substring(0, index0));
                            CheckBoxText = CheckBoxText.Trim();
                        }
                        // The middle part is cut only when {1} is present, and it always starts
                        // just past the three characters of {0}.
                        if (s.Length >= index1 + 3 && index1 >= 0)
                        {
                            // When {2} is present the middle runs up to {2}, so the {1} marker
                            // stays inside the middle text.
                            if (index2 > 0)
                            {
                                CheckBoxMiddleText = (s.Substring(index0 + 3, index2 - (index0 + 3)));
                            }

                            else
                            {
                                CheckBoxMiddleText = (s.Substring(index0 + 3, index1 - (index0 + 3)));
                            }
                            CheckBoxMiddleText = CheckBoxMiddleText.Trim();


                        }
                        // Everything after {2} becomes the end text; if {2} ends the string this
                        // is an empty string.
                        if (s.Length >= index2 + 3  && index2 >= 0)
                        {
                            CheckBoxEndText = (s.Substring(index2 + 3));
                            CheckBoxEndText = CheckBoxEndText.Trim();
                        }
                    }

                    BrowserOptionText = pageTwo?.CheckBoxText;
                    // The raw accompanying text is also kept unsplit.
                    UserAcceptanceText = pageTwo?.CheckBoxAccompanyingText;
                    HyperLinkText1 = pageTwo?.HyperlinkOneText;
                    HyperLinkText2 = pageTwo?.HyperlinkTwoText;
                    OpenVantage = pageTwo?.HyperlinkDescriptionText;
                    HyperLinkAddress3 = pageTwo?.HyperlinkThreeAddress;

                    HyperLinkAddress1 = pageTwo?.HyperlinkOneAddress;
                    HyperLinkAddress2 = pageTwo?.HyperlinkTwoAddress;

                    // A single underscore means there is no third link: text and visibility are
                    // set only for a non-empty text other than "_", and nothing is cleared
                    // otherwise.
                    if (!string.IsNullOrEmpty(pageTwo?.HyperlinkThreeText))
                    {
                        if (pageTwo?.HyperlinkThreeText != "_")
                        {
                            HyperLinkText3 = pageTwo?.HyperlinkThreeText;
                            IsHyperLink3Visible = true;
                        }
                        
                    }
                    // The page's description address becomes Protocol, the target of the open
                    // command.
                    Protocol = pageTwo?.HyperlinkDescriptionAddress ;
                }

                else if(slRecsMsg.FriendlyName.Equals("Vantage.SLRecs.OnePage", StringComparison.OrdinalIgnoreCase) || slRecsMsg.FriendlyName.Equals("Vantage.SLRecs.OnePageNoVantage", StringComparison.OrdinalIgnoreCase))
                {
                    // One-page layout with a swapped mapping: the local pageOne is the message's
                    // PageTwo and supplies the texts, options and links, stored in the page-two
                    // properties, while the local pageTwo is the message's PageOne and supplies
                    // only the preview image and its caption. IsPageOne and pageNumber are not set
                    // here, so they keep their defaults of false and 1.
                    MessageID = slRecsMsg.Id;
                    Title = slRecsMsg.Title;
                    FriendlyName = slRecsMsg.FriendlyName;
                    Page pageOne = slRecsMsg.PageTwo;
                    Page pageTwo = slRecsMsg.PageOne;

                    PageTwoHeader = pageOne?.Header;
                    PageTwoDescription = pageOne?.Description;
                    PageTwoDescriptionTwo = pageOne?.DescriptionTwo;

                    if (pageOne != null && pageOne.OptionList.Any())
                    {
                        // These options also get CloseAction but do not subscribe to ClickHandle.
                        foreach (var slRecsMsgPageOneOption in slRecsMsg.PageTwoOptionList)
                        {
                            SLRecsOptionViewModel pageOneOption = new SLRecsOptionViewModel(slRecsMsg.Id, slRecsMsgPageOneOption, _messageManager, slRecsMsg.AppId, slRecsMsg.FriendlyName,CloseAction );
                            PageTwoOptionList.Add(pageOneOption);
                        }
                    }

                    // Falls back to the embedded default image when the address is null or empty,
                    // so for a one-page message the setter always stores a non-empty URL, sets
                    // IsPreviewURLExists and raises ShowImageHandle.
                    PreviewImageURL = !string.IsNullOrEmpty(pageTwo?.HyperlinkDescriptionAddress) ? pageTwo?.HyperlinkDescriptionAddress : _defaultBingUri;
                    // Reads slRecsMsg.PageOne directly, the same page as the local pageTwo.
                    ImageCaption = slRecsMsg.PageOne?.HyperlinkDescriptionText;

                    // Same marker split as in the two-page branch, applied to the accompanying
                    // text of the message's PageTwo.
                    var s = pageOne?.CheckBoxAccompanyingText;
                    if (!string.IsNullOrEmpty(s))
                    {
                        int index0 = s.IndexOf("{0}");
                        int index1 = s.IndexOf("{1}");
                        int index2 = s.IndexOf("{2}");

                        if (s.Length > index0 && index0 >= 0)
                        {
                            CheckBoxText = (s.Substring(0, index0));
                            CheckBoxText = CheckBoxText.Trim();
                        }
                        if (s.Length >= index1 + 3 && index1 >= 0)
                        {
                            if (index2 > 0)
                            {
                                CheckBoxMiddleText = (s.Substring(index0 + 3, index2 - (index0 + 3)));
                            }

                            else
                            {
                                CheckBoxMiddleText = (s.Substring(index0 + 3, index1 - (index0 + 3)));
                            }
                            CheckBoxMiddleText = CheckBoxMiddleText.Trim();


                        }
                        if (s.Length >= index2 + 3 && index2 >= 0)
                        {
                            CheckBoxEndText = (s.Substring(index2 + 3));
                            CheckBoxEndText = CheckBoxEndText.Trim();
                        }
                    }

                    BrowserOptionText = pageOne?.CheckBoxText;
                    UserAcceptanceText = pageOne?.CheckBoxAccompanyingText;
                    HyperLinkText1 = pageOne?.HyperlinkOneText;
                    HyperLinkText2 = pageOne?.HyperlinkTwoText;
                    OpenVantage = pageOne?.HyperlinkDescriptionText;
                    HyperLinkAddress3 = pageOne?.HyperlinkThreeAddress;

                    HyperLinkAddress1 = pageOne?.HyperlinkOneAddress;
                    HyperLinkAddress2 = pageOne?.HyperlinkTwoAddress;

                    if (!string.IsNullOrEmpty(pageOne?.HyperlinkThreeText))
                    {
                        if (pageOne?.HyperlinkThreeText != "_")
                        {
                            HyperLinkText3 = pageOne?.HyperlinkThreeText;
                            IsHyperLink3Visible = true;
                        }

                    }
                    // Protocol again comes from the message's PageTwo, through the local pageOne.
                    Protocol = pageOne?.HyperlinkDescriptionAddress;

                }

                // Runs after either branch and also for an unmatched name, with the message id
                // converted to its string form.
                loggingEvent = EventFactory.CreateCriticalPopupDisplayEvent(slRecsMsg.AppId, Convert.ToString(slRecsMsg.Id), slRecsMsg.FriendlyName);
                EventLogger.GetInstance().Log(loggingEvent);

            }
        }

        /// <summary>
        /// Thickness is compared by value, so assigning an equal margin raises no notification.
        /// </summary>
        public Thickness GridMargin
        {
            get { return _gridMargin; }
            set
            {
                if (_gridMargin != value)
                {
                    _gridMargin = value;
                    RaisePropertyChanged("GridMargin");
                }
            }
        }
        /// <summary>
        /// Handler for a page-one option's ClickHandle; it ignores both arguments and moves to page
        /// two, raising ButtonFocusHandle only if page one was showing.
        /// </summary>
        public void ShowHidePage(SLRecsOptionViewModel sLRecsOptionViewModel,EventArgs e)
        {

            IsPageOne = false;
            pageNumber = 2;

        }
        /// <summary>
        /// With a null window nothing happens; an exception from Close is logged and not rethrown.
        /// </summary>
        private void CloseAction()
        {
            try
            {
                if (_window != null)
                {
                    // Cleared before Close so that any dismissal report made while the window
                    // closes finds a close made by code and skips the user-dismissed result; it
                    // stays cleared even if Close throws.
                    IsUICloseClicked = false;                    
                    _window.Close();
                    Logger.Log(Logger.LogSeverity.Info, "Closing GUI window");
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, logMessage: "Exception occured while trying to close window");
            }
        }

        /// <summary>
        /// CanExecute is true only when Protocol has non-whitespace text. On execution the address
        /// is checked with ProtocolValidator, a rejected address is logged as a warning and not
        /// launched, and any failure from Process.Start is caught and logged.
        /// </summary>
        public RelayCommand OpenVantageClickCommand
        {
            get
            {
                return _openVantageClickCommand ?? (_openVantageClickCommand = new RelayCommand(
                    () =>
                    {
                        try
                        {
                            if (!(string.IsNullOrWhiteSpace(Protocol)))
                            {
                                if (ProtocolValidator.IsValidProtocol(Protocol))
                                {
                                    Diagnostics.Process.Start(Protocol);
                                }
                                else
                                {
                                    //Invalid protocol
                                    Logger.Log(Logger.LogSeverity.Warn, "Failed to launch Vantage since " + Protocol + " is not valid.");
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Log(e, logMessage: "Failed to launch vantage");
                        }
                    }, () =>
                    {
                        if (!(string.IsNullOrWhiteSpace(Protocol)))
                        {
                            return true;
                        }
                        return false;
                    }));
            }
        }

        /// <summary>
        /// Same launch pattern for HyperLinkAddress1, but CanExecute is always true, so an empty or
        /// whitespace address simply does nothing when the command runs.
        /// </summary>
        public RelayCommand HyperLinkClickCommand1
        {
            get
            {
                return _hyperLinkClickCommand1 ?? (_hyperLinkClickCommand1 = new RelayCommand(
                    () =>
                    {
                        try
                        {
                            if (!(string.IsNullOrWhiteSpace(HyperLinkAddress1)))
                            {
                                if (ProtocolValidator.IsValidProtocol(HyperLinkAddress1))
                                {
                                    Diagnostics.Process.Start(HyperLinkAddress1);
                                }
                                else
                                {
                                    //Invalid protocol
                                    Logger.Log(Logger.LogSeverity.Warn, "Failed to launch hyperlink1 since " + HyperLinkAddress1 + " is not valid.");
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Log(e, logMessage: "Failed to launch " + HyperLinkAddress1);
                        }

                    }, () =>
                    {
                        return true;
                    }));
            }
        }

        /// <summary>
        /// Same launch pattern and always-true CanExecute for HyperLinkAddress2.
        /// </summary>
        public RelayCommand HyperLinkClickCommand2
        {
            get
            {
                return _hyperLinkClickCommand ?? (_hyperLinkClickCommand = new RelayCommand(
                    () =>
                    {
                        try
                        {
                            if (!(string.IsNullOrWhiteSpace(HyperLinkAddress2)))
                            {
                                if (ProtocolValidator.IsValidProtocol(HyperLinkAddress2))
                                {
                                    Diagnostics.Process.Start(HyperLinkAddress2);
                                }
                                else
                                {
                                    //Invalid protocol
                                    Logger.Log(Logger.LogSeverity.Warn, "Failed to launch hyperlink2 since " + HyperLinkAddress2 + " is not valid.");
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Log(e, logMessage: "Failed to launch " + HyperLinkAddress2);
                        }

                    }, () =>
                    {
                        return true;

                    }));
            }
        }

        /// <summary>
        /// Same launch pattern and always-true CanExecute for HyperLinkAddress3.
        /// </summary>
        public RelayCommand HyperLinkClickCommand3
        {
            get
            {
                return _hyperLinkClickCommand3 ?? (_hyperLinkClickCommand3 = new RelayCommand(
                    () =>
                    {
                        try
                        {

                            if (!(string.IsNullOrWhiteSpace(HyperLinkAddress3)))
                            {
                                if (ProtocolValidator.IsValidProtocol(HyperLinkAddress3))
                                {
                                    Diagnostics.Process.Start(HyperLinkAddress3);
                                }
                                else
                                {
                                    //Invalid protocol
                                    Logger.Log(Logger.LogSeverity.Warn, "Failed to launch hyperlink3 since " + HyperLinkAddress3 + " is not valid.");
                                }
                            }

                        }
                        catch (Exception e)
                        {
                            Logger.Log(e, logMessage: "Failed to launch " + HyperLinkAddress3);
                        }

                    }, () =>
                    {
                        return true;

                    }));
            }
        }


        #region Sending dismissed status by system, timeout
        /// <summary>
        /// Runs when the lifetime manager raises systemTimeOutHandle. For the two-page name,
        /// matched case-sensitively here unlike in ProcessMessages, the timeout value gets the page
        /// suffix, e.g. ".2" while page two is shown; other names send the value alone. After
        /// notifying the responder it closes the window through CloseAction, which also clears
        /// IsUICloseClicked so the close is not recorded as a user dismissal.
        /// </summary>
        private void SendUITimeOutStatus()
        {
            try
            {
                Logger.Log(Logger.LogSeverity.Info, "Sending Timeout Status to API");

                string userChoice = "";
                if (FriendlyName.Equals("Vantage.SLRecs"))
                {
                    userChoice = UIResult.UIDismissedByTimeout + "." + pageNumber;
                }
                else
                {
                    userChoice = UIResult.UIDismissedByTimeout + "";
                }
                var notificationResponder = new SLRecsNotificationResponder();
                notificationResponder.ReceiveNotification(
                    "timeout",
                     userChoice);

                // Dispatcher.Invoke runs CloseAction synchronously on the thread that owns the
                // window, as WPF requires for Close; if the event is already raised on that
                // thread, the delegate runs at once.
                _window.Dispatcher.Invoke(() =>
                {
                    CloseAction();
                   
                });
                
            }
            catch (Exception ex)
            {
                Logger.Log(ex, logMessage: "Exception while sending UI dismissed status by system to companion app plugin");
            }
        }
        #endregion
        #region Send Ui Shown Status
        /// <summary>
        /// Reports that the dialog was displayed, with ".1" or ".2" appended for the two-page name
        /// to carry the starting page. Any exception, including the one from a null FriendlyName
        /// when no message was processed, is logged and swallowed.
        /// </summary>
        public void SendUIShownStatus()
        {
            try
            {
                string userChoice = "";
                if (FriendlyName.Equals("Vantage.SLRecs"))
                {
                    userChoice = "Displayed" + "." + pageNumber;
                }
                else
                {
                    userChoice = "Displayed";
                }
                var notificationResponder = new SLRecsNotificationResponder();
                notificationResponder.ReceiveNotification(
                 "Displayed",
                 userChoice);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, logMessage: "Exception while sending UI shown status to companion app plugin");
            }
        }
        #endregion




        #region Send Ui Dismissed Status

        /// <summary>
        /// Records the result through the message manager rather than the notification responder
        /// used by the other two reports: a Closed result whose plugin parameter carries the user
        /// value, e.g. with ".1" appended for the two-page name on page one.
        /// </summary>
        public void SendUIDismissedStatus()
        {
            try
            {
                string userChoice = "";
                if (FriendlyName.Equals("Vantage.SLRecs"))
                {
                    userChoice = UIResult.UIDismissedByUser + "." + pageNumber;
                }
                else
                {
                    userChoice = UIResult.UIDismissedByUser + "";
                }
                // False after CloseAction has run, for instance after an option closed the window
                // or a timeout did, so in those cases nothing is recorded here.
                if (IsUICloseClicked == true)
                {
                    _messageManager.SLRecsSetResult(MessageID, new DesktopResult
                    {
                        DesktopDisplayResult = DesktopDisplayResult.Closed,
                        EventPlugin = "ElbeDex",
                        EventParamForPlugin = userChoice
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, logMessage: "Exception while sending UI dismissed status to companion app plugin");
            }
        }

        #endregion
    }
}
