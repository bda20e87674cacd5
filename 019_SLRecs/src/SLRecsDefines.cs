namespace SLSLib.Defines
{
    /// <summary>How the recommendations offer ended.</summary>
    public enum UIResult
    {
        None,
        OfferAccepted,
        UIDimissedBySystem,
        UIDismissedByUser,
        UIDismissedByTimeout,
        OfferDeclined
    }
}

namespace SLRecs
{
    using System;
    using System.Collections.Generic;

    /// <summary>A recommendations pop-up template: the message it shows, its name (bsvar1, bsvar2) and version.</summary>
    public class SLRecsUITemplate
    {
        public Guid MsgId { get; set; }
        public string FriendlyName { get; set; }
        public int Version { get; set; }
    }

    public class SlRecsSupportedUiTemplates
    {
        public List<SLRecsUITemplate> UiTemplates { get; set; } = new List<SLRecsUITemplate>();
    }
}
