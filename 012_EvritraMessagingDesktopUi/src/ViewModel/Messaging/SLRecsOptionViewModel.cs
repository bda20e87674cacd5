using System;
using Evritra.Messaging.Desktop.Agent.Model;
using Evritra.Messaging.Desktop.Agent.Services;

namespace Evritra.Messaging.Desktop.Ui.ViewModel.Messaging
{
    /// <summary>
    /// A button of an SLRecs offer window. A button that leads to the next page (one with a ClickHandle
    /// subscriber) only raises ClickHandle; any other ends the offer as clicked and closes the window.
    /// </summary>
    public class SLRecsOptionViewModel : OptionViewModel
    {
        public delegate void ClickHandler(SLRecsOptionViewModel sender, EventArgs e);

        public event ClickHandler ClickHandle;

        public SLRecsOptionViewModel(Guid messageId, Option option, IMessageManager messageManager, string appId, string friendlyName, Action closeAction)
            : base(messageId, option, messageManager, appId, friendlyName, closeAction)
        {
        }

        protected override void OnClick()
        {
            var clickHandle = ClickHandle;
            if (clickHandle != null)
                clickHandle(this, EventArgs.Empty);
            else
                SetResult(MessageManager.SLRecsSetResult);
        }
    }
}
