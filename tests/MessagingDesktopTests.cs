using System;
using System.IO;
using System.Linq;
using System.Threading;
using Evritra.Messaging.Desktop.Agent.Model;
using Evritra.Messaging.Desktop.Agent.Services;
using Evritra.Messaging.Desktop.Ui.Services;
using Evritra.Messaging.Desktop.Ui.ViewModel.Messaging;
using GenericMessagingPlugin.Model;
using GenericMessagingPlugin.Services.Notify;
using GenericMessagingPlugin.Shared;
using GenericMessagingPlugin.Visualization.Popup;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// 012 (the messaging plug-in's WPF pop-ups): each job from the plug-in's call into the desktop agent to the
    /// window's result. WPF does not run here, and both window view models hold a Window field, so they do not
    /// load under Mono: the windows' part is played by their option view models on the message the window takes.
    /// </summary>
    public class MessagingDesktopTests
    {
        private static readonly MessageManager Manager = MessageManager.GetInstance();

        /// <summary>Plays a window: on the UI's turn it runs the given work on another thread, as the window's UI thread would.</summary>
        private static void OpenWindowsWith(Action work)
        {
            Manager.WindowOpener = message =>
            {
                ThreadPool.QueueUserWorkItem(_ => work());
                return true;
            };
        }

        [Fact]
        public void Job1_ADesktopMessageIsShownAndItsClickedOptionEndsIt()
        {
            DesktopMessage shown = null;
            var closed = 0;
            OpenWindowsWith(() =>
            {
                shown = Manager.GetNextMessage();
                var options = shown.OptionList.Select(o => new OptionViewModel(shown.Id, o, Manager, shown.AppId, shown.FriendlyName, () => closed++)).ToList();
                options.Last().OptionButtonCommand.Execute(null);
            });
            try
            {
                var message = new Message { Id = Guid.NewGuid(), Title = "Update", MessageType = "DesktopMessage", Association = "Companion", TemplateData = "{\"Header\":\"A new version\",\"LearnMoreDescription\":\"What is new\",\"OptionList\":[{\"Text\":\"Later\"},{\"Text\":\"Install\"}]}" };

                Assert.Equal(DisplayResult.DisplayedAndClicked, DesktopPopupAgent.GetInstance().DisplayMessageAsync(message, CancellationToken.None).Result);
                Assert.Equal("A new version", shown.Header);
                Assert.Equal("Companion", shown.AppId);
                Assert.True(SpinWait.SpinUntil(() => closed == 1, 1000));
            }
            finally
            {
                Manager.WindowOpener = null;
            }
        }

        [Fact]
        public void Job2_AnOffersFirstPageLeadsOnAndTheSecondPagesChoiceComesBackForItsPlugin()
        {
            var pageTwoShown = false;
            var closedOnPageOne = false;
            var closed = 0;
            OpenWindowsWith(() =>
            {
                var offer = Manager.GetSLRecsNextMessage();
                var next = new SLRecsOptionViewModel(offer.Id, offer.PageOneOptionList.Single(), Manager, offer.AppId, offer.FriendlyName, () => closedOnPageOne = true);
                next.ClickHandle += (sender, e) => pageTwoShown = true;
                next.OptionButtonCommand.Execute(null);
                new SLRecsOptionViewModel(offer.Id, offer.PageTwoOptionList.First(), Manager, offer.AppId, offer.FriendlyName, () => closed++).OptionButtonCommand.Execute(null);
            });
            try
            {
                var offerMessage = new SLRecsMessage
                {
                    Id = Guid.NewGuid(),
                    FriendlyName = "Vantage.SLRecs",
                    PageOne = new Page { OptionList = { new Option { Text = "Continue" } } },
                    PageTwo = new Page { OptionList = { new Option { Text = "Accept", EventPlugin = "ElbeDex", EventParamForPlugin = "OfferAccepted.2" }, new Option { Text = "Decline" } } }
                };

                var result = Manager.DisplayAsync(offerMessage, CancellationToken.None).Result;

                Assert.True(pageTwoShown);
                Assert.False(closedOnPageOne);
                Assert.True(SpinWait.SpinUntil(() => closed == 1, 1000));
                Assert.Equal(DesktopDisplayResult.Clicked, result.DesktopDisplayResult);
                Assert.Equal("ElbeDex", result.EventPlugin);
                Assert.Equal("OfferAccepted.2", result.EventParamForPlugin);
            }
            finally
            {
                Manager.WindowOpener = null;
            }
        }

        [Fact]
        public void Job2_AnUnansweredOfferTimesOutToItsWindowsAndWithoutADesktopUiItIsAnErrorReportedToSLRecs()
        {
            var message = new Message { Id = Guid.NewGuid(), Title = "Vantage.SLRecs.OnePage", MessageType = "SLRecsMessage", TemplateData = "{\"FriendlyName\":\"Vantage.SLRecs.OnePage\"}" };
            var timeOuts = 0;
            Action timeOut = () => timeOuts++;
            PluginLifetimeManager.GetInstance().systemTimeOutHandle += timeOut;
            OpenWindowsWith(() => Manager.GetSLRecsNextMessage());
            try
            {
                using (var wait = new CancellationTokenSource(300))
                    Assert.Equal(DisplayResult.Canceled, DesktopPopupAgent.GetInstance().DisplayMessageAsync(message, wait.Token).Result);
                Assert.Equal(1, timeOuts);

                Manager.WindowOpener = null;
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Evritra\ImController\PluginData\GenericMessagingPlugin\SLRecs", false);
                Assert.Equal(DisplayResult.Error, DesktopPopupAgent.GetInstance().DisplayMessageAsync(message, CancellationToken.None).Result);
                Assert.Null(Manager.GetSLRecsNextMessage());
                Assert.Equal("GenericMessagePlugin failed to show offer UI", SLRecs.SLSApiAgent.Read("UIResultDescription"));
            }
            finally
            {
                PluginLifetimeManager.GetInstance().systemTimeOutHandle -= timeOut;
                Manager.WindowOpener = null;
            }
        }

        [Fact]
        public void Job2_TheUsersCloseOfAnOfferReachesSLRecsWithItsPage()
        {
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Evritra\ImController\PluginData\GenericMessagingPlugin\SLRecs", false);
            OpenWindowsWith(() => Manager.SLRecsSetResult(Manager.GetSLRecsNextMessage().Id, new DesktopResult { DesktopDisplayResult = DesktopDisplayResult.Closed, EventPlugin = "ElbeDex", EventParamForPlugin = "OfferDeclined.2" }));
            try
            {
                var message = new Message { Id = Guid.NewGuid(), Title = "Vantage.SLRecs", MessageType = "SLRecsMessage", TemplateData = "{\"FriendlyName\":\"Vantage.SLRecs\"}" };

                Assert.Equal(DisplayResult.DisplayedAndDismissed, DesktopPopupAgent.GetInstance().DisplayMessageAsync(message, CancellationToken.None).Result);
                Assert.Equal("OfferDeclined", SLRecs.SLSApiAgent.Read("UIResult"));
                Assert.Equal("2", SLRecs.SLSApiAgent.Read("UIResultPage"));
            }
            finally
            {
                Manager.WindowOpener = null;
            }
        }

        [Fact]
        public void Job3_TheUiReadsTheSharedMachineInformationOnceForAllWindows()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Evritra\ImController\shared", "MachineInformation.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(MessagingDesktopTests).Assembly.Location), "MessagingSite", "MachineInformation.xml"), path, true);

            var agent = MachineInformationAgent.GetInstance();

            Assert.Same(agent, MachineInformationAgent.GetInstance());
            Assert.Equal("en", agent.GetSystemInformationAsync().Result.Locale);
        }
    }
}
