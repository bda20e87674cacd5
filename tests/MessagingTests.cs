using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Evritra.Messaging.Desktop.Agent.Model;
using Evritra.Messaging.Desktop.Agent.Services;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Commands;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Preferences;
using Evritra.Modern.ImController.EventLogging;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services;
using GenericMessagingPlugin.Services.Repositories.Config;
using GenericMessagingPlugin.Services.Repositories.Messages;
using GenericMessagingPlugin.Services.Repositories.Transaction;
using Microsoft.Win32;
using Windows.UI.Notifications;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The machine and servers the messaging plug-in runs against: the publisher's certificate trusted, the shared
    /// machine description, the companion app installed, and the local server serving the published site.
    /// </summary>
    public sealed class MessagingSite : IDisposable
    {
        public const string Aumid = "E046963F.EvritraCompanion_k1h2ywk1493x8!App";
        public const string PluginDataKey = @"Software\Evritra\ImController\PluginData\GenericMessagingPlugin";
        public readonly MessagingServer.Server Server;
        public readonly string Source = Path.Combine(Path.GetDirectoryName(typeof(MessagingSite).Assembly.Location), "MessagingSite");
        public readonly string Published = Path.Combine(Path.GetTempPath(), "messaging-site-" + Guid.NewGuid().ToString("N"));
        public readonly string Pfx;

        public MessagingSite()
        {
            Pfx = Path.Combine(Source, "publisher.pfx");
            var localData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var pluginData = Path.Combine(localData, "Evritra", "ImController", "PluginData", "GenericMessagingPlugin");
            if (Directory.Exists(pluginData))
                Directory.Delete(pluginData, true);
            ToastNotificationManager.History.Clear(Aumid);
            using (var key = Registry.CurrentUser.CreateSubKey(PluginDataKey))
                foreach (var name in key.GetValueNames())
                    key.DeleteValue(name);

            var store = new X509Store(StoreName.TrustedPublisher, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(new X509Certificate2(Path.Combine(Source, "publisher.cer")));
            store.Close();
            var machineInfo = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Evritra\ImController\shared", "MachineInformation.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(machineInfo));
            File.Copy(Path.Combine(Source, "MachineInformation.xml"), machineInfo, true);
            Registry.CurrentUser.CreateSubKey(@"Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppModel\Repository\Packages\E046963F.EvritraCompanion_1.0.0.0_x64__k1h2ywk1493x8").Close();

            Directory.CreateDirectory(Published);
            Server = new MessagingServer.Server(Published);
            Publish();
            Environment.SetEnvironmentVariable("MESSAGING_CONFIG_URL", Server.BaseUrl + "config.xml");
        }

        public void Publish() => MessagingServer.Publisher.Publish(Source, Published, Server.BaseUrl, Pfx, "test");

        public void Dispose()
        {
            Server.Dispose();
            Environment.SetEnvironmentVariable("MESSAGING_CONFIG_URL", null);
        }
    }

    public class MessagingTests : IClassFixture<MessagingSite>
    {
        private const string Offer = "10000000-0000-4000-8000-000000000011";
        private const string SLRecsNoVantage = "811579F1-7D52-4DA9-B9EE-66794329E198";
        private readonly MessagingSite _site;

        public MessagingTests(MessagingSite site)
        {
            _site = site;
        }

        private static BrokerResponseTask Ask(string command, string payload)
        {
            var output = Host.Run("request", "Messaging.v2", command, payload);
            return Serializer.Deserialize<BrokerResponseTask>(output.Substring(output.IndexOf("response: ", StringComparison.Ordinal) + 10).Trim());
        }

        private static MessageRequestResult Queue(string id, string file = null)
        {
            var request = Serializer.Serialize(new MessageQueueRequest { Id = id, FileLocation = file, AssociatedApp = "E046963F.EvritraCompanion_k1h2ywk1493x8" });
            return Serializer.Deserialize<MessageRequestResult>(Ask("Queue-MessageAction", request).ContractResponse.Response.Data);
        }

        private static bool Recorded(string id, TransactionType type, int seconds = 10)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!new MessageTransactionRepository().GetHistory(new Guid(id), type).Any() && DateTime.Now < until)
                Thread.Sleep(100);
            Thread.Sleep(1500); // the queue's padding after the display
            return new MessageTransactionRepository().GetHistory(new Guid(id), type).Any();
        }

        [Fact]
        public void Job1_UserLoginCollectsAndDisplaysTheDigestToastsOneQueuePaddingApart()
        {
            var output = Host.Run("event", "GenericMessagingPlugin.dll", "SystemEventMonitor", "UserLogin");

            Assert.Contains("Messages collected and displayed", output);
            var shown = ToastNotificationManager.History.GetHistory(MessagingSite.Aumid).Select(t => t.Tag).ToList();
            Assert.Contains("10000000-0000-4000-8000-000000000001", shown);
            Assert.Contains("10000000-0000-4000-8000-000000000002", shown);
            var displays = new[] { "01", "02" }.Select(n => new MessageTransactionRepository().GetHistory(new Guid("10000000-0000-4000-8000-0000000000" + n), TransactionType.Displayed).Last().Occurance).ToList();
            Assert.True(Math.Abs((displays[1] - displays[0]).TotalSeconds) >= 0.9, "the queue padding (1 s) lies between two displays");
        }

        [Fact]
        public void Job2_QueuesOnRequestByIdFromAFileAndTheRecommendationsForTheDesktopUi()
        {
            var handed = new System.Collections.Concurrent.ConcurrentQueue<DesktopMessage>();
            MessageManager.GetInstance().WindowOpener = message =>
            {
                handed.Enqueue(MessageManager.GetInstance().GetSLRecsNextMessage());
                ThreadPool.QueueUserWorkItem(_ => MessageManager.GetInstance().SLRecsSetResult(message.Id, new DesktopResult { DesktopDisplayResult = DesktopDisplayResult.Closed }));
                return true;
            };
            var file = Path.Combine(_site.Published, "loose.json");
            File.WriteAllText(file, "{\"Id\":\"10000000-0000-4000-8000-000000000031\",\"Title\":\"Loose offer\",\"Category\":\"Offers\",\"Association\":\"E046963F.EvritraCompanion_k1h2ywk1493x8\",\"FormatVersion\":\"1.0\",\"RequestRequired\":\"true\",\"MessageType\":\"WindowsToastMessage\",\"TemplateData\":\"<toast><visual><binding template=\\\"ToastGeneric\\\"><text>Loose offer</text></binding></visual></toast>\"}");

            Assert.Equal(Result.Success, Queue(Offer).Result);
            Assert.True(Recorded(Offer, TransactionType.Displayed));
            Assert.Equal("Message successfully added to queue", Queue("10000000-0000-4000-8000-000000000031", file).Description);
            Assert.True(Recorded("10000000-0000-4000-8000-000000000031", TransactionType.Displayed));
            Assert.Equal(Result.Success, Queue(SLRecsNoVantage).Result);
            Assert.True(Recorded(SLRecsNoVantage, TransactionType.Closed));
            var slRecs = Assert.IsType<SLRecsMessage>(handed.Single());
            Assert.Equal("Vantage.SLRecs.OnePageNoVantage", slRecs.FriendlyName);
            Assert.Equal("Recommended for you", slRecs.PageTwo.Header);
            Assert.Equal("OfferAccepted.1", slRecs.PageTwoOptionList.First().EventParamForPlugin);
            MessageManager.GetInstance().WindowOpener = null;
        }

        [Fact]
        public void Job2_AMessageIsShownAllThroughItsLastDisplayDay()
        {
            var today = DateTime.Now.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            var file = Path.Combine(_site.Published, "lastday.json");
            File.WriteAllText(file, "{\"Id\":\"10000000-0000-4000-8000-000000000032\",\"Title\":\"Last day\",\"Category\":\"Offers\",\"Association\":\"E046963F.EvritraCompanion_k1h2ywk1493x8\",\"FormatVersion\":\"1.0\",\"RequestRequired\":\"true\",\"MessageType\":\"WindowsToastMessage\",\"DisplayStartDate\":\"" + today + "\",\"DisplayEndDate\":\"" + today + "\",\"TemplateData\":\"<toast><visual><binding template=\\\"ToastGeneric\\\"><text>Last day</text></binding></visual></toast>\"}");

            Assert.Equal(Result.Success, Queue("10000000-0000-4000-8000-000000000032", file).Result);
        }

        [Fact]
        public void Job2_ARequestWithoutIdIsRefused()
        {
            var result = Queue(string.Empty);
            Assert.Equal(Result.Failed, result.Result);
            Assert.Equal("Invalid request data", result.Description);
        }

        [Theory]
        [InlineData("12", "Revoked")]
        [InlineData("13", "AssociatedApp")]
        [InlineData("14", "Category")]
        [InlineData("15", "DisplayDate")]
        public void EvaluationRulesRefuseTheMessage(string number, string reason)
        {
            var result = Queue("10000000-0000-4000-8000-0000000000" + number);
            Assert.Equal(Result.Failed, result.Result);
            Assert.Equal("Result: Fail, Description: " + reason, result.Description);
        }

        [Fact]
        public void ASegmentRuleIsRefusedUntilTheSelfSelectConfigIsWritten()
        {
            const string gamers = "10000000-0000-4000-8000-000000000016";
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evritra", "Vantage", "SystemData", "SelfSelect");
            Assert.Equal("Result: Fail, Description: Rules", Queue(gamers).Description);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "selfselect.config"), "{\"segment\":\"Gaming\"}");
            try
            {
                Assert.Equal(Result.Success, Queue(gamers).Result);
                Recorded(gamers, TransactionType.Displayed);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Job3_AClickIsRecordedForItsMessage()
        {
            var invoked = Serializer.Serialize(new NotificationInvokedDetailsRequest { arguments = "notificationId=" + Offer + "&plugin=ElbeDex&buttonClicked=open" });

            Assert.True(Ask("Notification-Invoked", invoked).IsComplete);

            var clicks = File.ReadAllLines(EventFile.PathOf("GenericMessagingPlugin")).Where(l => l.Contains("name=\"MessageClicked\"") && l.Contains(Offer)).ToList();
            Assert.Contains(clicks, l => l.Contains(">open</Variable>"));
        }

        [Fact]
        public void Job4_PreferencesArePerCategoryAndAPolicyOverridesTheUser()
        {
            const string policyKey = @"Software\Policies\Evritra\Companion\Messaging";
            var set = Serializer.Serialize(new MessagingPreferenceSetRequest { AppId = "Companion", CategoryList = new[] { new CategorySetPreference { CategoryId = "Offers", Value = Preference.Disable } } });
            Assert.Equal(Result.Success, Serializer.Deserialize<MessageRequestResult>(Ask("Set-MessagingPreference", set).ContractResponse.Response.Data).Result);
            Assert.Equal("Result: Fail, Description: Category", Queue(Offer).Description);
            try
            {
                using (var key = Registry.LocalMachine.CreateSubKey(policyKey))
                    key.SetValue("Tips", 1);
                var get = Serializer.Serialize(new MessagingPreferenceGetRequest { AppId = "Companion", lang = "en" });
                var categories = Serializer.Deserialize<MessagingPreferenceGetResponse>(Ask("Get-MessagingPreference", get).ContractResponse.Response.Data).AppPreference.CategoryList;

                Assert.Equal(Preference.Disable, categories.Single(c => c.CategoryId == "Offers").Value);
                Assert.False(categories.Single(c => c.CategoryId == "Offers").IsManaged);
                Assert.Equal("Offers for this device", categories.Single(c => c.CategoryId == "Offers").DisplayDescription);
                Assert.True(categories.Single(c => c.CategoryId == "Tips").IsManaged);
                Assert.Equal(Preference.Disable, categories.Single(c => c.CategoryId == "Tips").Value);
                Assert.Equal(Preference.Enable, categories.Single(c => c.CategoryId == "SLRecs").Value);
                var setManaged = Serializer.Serialize(new MessagingPreferenceSetRequest { AppId = "Companion", CategoryList = new[] { new CategorySetPreference { CategoryId = "Tips", Value = Preference.Enable } } });
                Assert.Equal(Result.Fail, Serializer.Deserialize<MessageRequestResult>(Ask("Set-MessagingPreference", setManaged).ContractResponse.Response.Data).Result);
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(policyKey, false);
                var enable = Serializer.Serialize(new MessagingPreferenceSetRequest { AppId = "Companion", CategoryList = new[] { new CategorySetPreference { CategoryId = "Offers", Value = Preference.Enable } } });
                Ask("Set-MessagingPreference", enable);
            }
        }

        [Fact]
        public void Job5_ConfigAndDigestsComeWithTheirEtagsAndTamperedOnesAreRefused()
        {
            Queue(string.Empty);
            var digestFolder = LocalMessageRespository.GetPathToDigestFiles();
            var head = System.Net.WebRequest.Create(_site.Server.BaseUrl + "config.xml");
            head.Method = "HEAD";
            string etag;
            using (var response = head.GetResponse())
                etag = response.Headers["ETag"];
            using (var key = Registry.CurrentUser.OpenSubKey(MessagingSite.PluginDataKey))
                Assert.Equal(etag, key.GetValue("ConfigEtag"));
            var config = File.ReadAllText(Path.Combine(digestFolder, "config.xml"));
            var digests = Directory.GetFiles(digestFolder, "*.json").ToDictionary(f => f, File.ReadAllText);
            Assert.Single(digests);

            var published = Path.Combine(_site.Published, "config.xml");
            File.WriteAllText(published, File.ReadAllText(published).Replace("0:0:00:01", "0:0:00:09"));
            var digest = Path.Combine(_site.Published, "digests", "messages");
            var cms = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(digest));
            var token = ((string)cms["Payload"]["Metadata"]["Token"]).Split('.');
            var claims = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.Linq.JObject.Parse(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(token[1].Replace('-', '+').Replace('_', '/').PadRight(token[1].Length + (4 - token[1].Length % 4) % 4, '=')))).ToString().Replace("Tip one", "Tip uno")));
            cms["Payload"]["Metadata"]["Token"] = token[0] + "." + claims.TrimEnd('=').Replace('+', '-').Replace('/', '_') + "." + token[2];
            File.WriteAllText(digest, cms.ToString());
            try
            {
                Assert.False(ConfigurationUpdater.GetInstance().UpdateAsync().Result);
                OnlineMessageUpdater.GetInstance().UpdateAsync().Wait();
                Assert.Equal(config, File.ReadAllText(Path.Combine(digestFolder, "config.xml")));
                Assert.All(digests, d => Assert.Equal(d.Value, File.ReadAllText(d.Key)));
            }
            finally
            {
                _site.Publish();
            }
        }

        [Fact]
        public void Job6_TheQuietPeriodAfterANewWindowsInstallHoldsMessagesBack()
        {
            const string versionKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            const string oobeKey = @"SOFTWARE\WOW6432Node\Evritra\OOBE";
            var history = Path.Combine(Path.GetDirectoryName(LocalMessageRespository.GetPathToMessageFiles()), "Store", "Transactions.xml");
            File.Delete(history);
            try
            {
                using (var key = Registry.LocalMachine.CreateSubKey(versionKey))
                {
                    key.SetValue("CurrentMajorVersionNumber", 10);
                    key.SetValue("CurrentBuildNumber", "22000");
                }
                using (var key = Registry.LocalMachine.CreateSubKey(oobeKey))
                {
                    key.SetValue("QuietPeriodMinutes", "60");
                    key.SetValue("OobeTimeCount", "5");
                }
                Assert.Equal("Was not queued, possibly because of time/quantity limits", Queue(Offer).Description);

                using (var key = Registry.LocalMachine.CreateSubKey(oobeKey))
                    key.SetValue("OobeTimeCount", "60");
                Assert.Equal(Result.Success, Queue(Offer).Result);
                Recorded(Offer, TransactionType.Displayed);
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(oobeKey, false);
                Registry.LocalMachine.DeleteSubKeyTree(versionKey, false);
            }
        }

        [Fact]
        public void Job7_TheRecommendationsUiStatusReachesTheOfferAndIsReported()
        {
            var shown = Ask("Set-SLRecsUIStatus", "param?choice=displayed&userchoice=Displayed.2&startPage=2").ContractResponse.Response.Data;
            Assert.Contains("shownPage=2", shown);
            Assert.Equal("2", GenericMessagingPlugin.Shared.SLRecs.SLRecsRegistry.GetInstance().GetPageToLoad());

            var closed = Ask("Set-SLRecsUIStatus", "param?choice=close&userchoice=UIDismissedByUser.2").ContractResponse.Response.Data;
            Assert.Contains("result=UIDismissedByUser&resultPage=2&closed=1", closed);

            var error = Ask("Set-SLRecsUIStatus", "param?choice=error&userchoice=uidisplayerror").ContractResponse.Response.Data;
            Assert.Contains("result=None", error);
        }
    }
}
