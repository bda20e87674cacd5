using System;
using System.Collections.Generic;

namespace Evritra.Messaging.Desktop.Agent.Model
{
    /// <summary>A message for the desktop pop-up window: its texts and its buttons.</summary>
    public class DesktopMessage
    {
        public Guid Id { get; set; }
        public string AppId { get; set; }
        public string FriendlyName { get; set; }
        public string Title { get; set; }
        public string Header { get; set; }
        public string Subheader { get; set; }
        public string Description { get; set; }
        public string LearnMoreDescription { get; set; }
        public List<Option> OptionList { get; set; } = new List<Option>();
    }

    /// <summary>A button: its text, and the plug-in told (with this parameter) when it is clicked.</summary>
    public class Option
    {
        public string Text { get; set; }
        public string EventPlugin { get; set; }
        public string EventParamForPlugin { get; set; }
    }

    /// <summary>A recommendations message: one or two pages of options.</summary>
    public class SLRecsMessage : DesktopMessage
    {
        public Page PageOne { get; set; }
        public Page PageTwo { get; set; }
        public List<Option> PageOneOptionList => PageOne?.OptionList ?? new List<Option>();
        public List<Option> PageTwoOptionList => PageTwo?.OptionList ?? new List<Option>();
    }

    public class Page
    {
        public string Title { get; set; }
        public string Header { get; set; }
        public string Description { get; set; }
        public string DescriptionTwo { get; set; }
        public string CheckBoxText { get; set; }
        public string CheckBoxAccompanyingText { get; set; }
        public string HyperlinkOneText { get; set; }
        public string HyperlinkOneAddress { get; set; }
        public string HyperlinkTwoText { get; set; }
        public string HyperlinkTwoAddress { get; set; }
        public string HyperlinkThreeText { get; set; }
        public string HyperlinkThreeAddress { get; set; }
        public string HyperlinkDescriptionText { get; set; }
        public string HyperlinkDescriptionAddress { get; set; }
        public List<Option> OptionList { get; set; } = new List<Option>();
    }

    public enum DesktopDisplayResult
    {
        Unknown,
        Displayed,
        Clicked,
        Closed,
        TimedOut,
        Error
    }

    /// <summary>How a shown message ended, and the plug-in to tell (with its parameter), if any.</summary>
    public class DesktopResult
    {
        public DesktopDisplayResult DesktopDisplayResult { get; set; }
        public string EventPlugin { get; set; }
        public string EventParamForPlugin { get; set; }
    }
}
