using System;
using System.Xml.Serialization;
using GenericMessagingPlugin.Services.Cloud;
using GenericMessagingPlugin.Services.Evaluation;
using GenericMessagingPlugin.Services.Preferences;
using GenericMessagingPlugin.Services.Repositories;
using GenericMessagingPlugin.Services.Repositories.Config;
using GenericMessagingPlugin.Services.Repositories.Messages;
using GenericMessagingPlugin.Services.Repositories.Transaction;
using GenericMessagingPlugin.Utilities;
using Evritra.Modern.Utilities.Patterns.Ioc;

namespace GenericMessagingPlugin.Shared
{
    /// <summary>
    /// The plug-in's configuration (config.xml, signed) and, in EnsureConfigured, the registration of the
    /// implementations the engine and its agents resolve from the IoC container.
    /// </summary>
    [XmlRoot("PluginConfiguration")]
    public class PluginConfiguration
    {
        private static readonly object _configureLock = new object();
        private static bool _configured;

        public Configuration Configuration { get; set; } = new Configuration();

        [XmlArrayItem("Category")]
        public Category[] CategoryList { get; set; }

        public CloudConfiguration CloudConfiguration { get; set; }

        [XmlArrayItem("Item")]
        public Item[] RevokedItemList { get; set; }

        [XmlArrayItem("Text")]
        public Text[] LocalizationList { get; set; }

        public static void EnsureConfigured()
        {
            lock (_configureLock)
            {
                if (_configured)
                    return;
                RegistryWrapper.LocateKey(Constants.MessagingRegistryKey, true, true)?.Close();
                var container = InstanceContainer.GetInstance();
                container.Register<IConfigAgent>(() => ConfigAgent.GetInstance());
                container.Register<IMessageRespository>(() => LocalMessageRespository.GetInstance());
                container.Register<IMachineInformationAgent>(() => MachineInformationAgent.GetInstance());
                container.Register<IMessageTransactionAgent>(() => new MessageTransactionRepository());
                container.Register<IMessageScheduleAgent>(() => new MessageScheduleRepository());
                container.Register<IMessageEvaluationAgent>(() => new MergedEvaluationAgent());
                container.Register<ICampaignDigestManager>(() => new CampaignDigestManager());
                container.Register<IPolicyAgent>(() => new PolicyAgent(container.Resolve<IConfigAgent>()));
                _configured = true;
            }
        }
    }

    public class Configuration
    {
        /// <summary>The wait between two displayed messages, "d:h:mm:ss".</summary>
        public string QueuePaddingTimespan { get; set; }
    }

    public class Category
    {
        [XmlAttribute] public string CategoryId { get; set; }
        [XmlAttribute] public string AppId { get; set; }
        /// <summary>The session length, "d:h:mm:ss".</summary>
        [XmlAttribute] public string SessionDuration { get; set; }
        /// <summary>The least time between two messages of the category, "d:h:mm:ss".</summary>
        [XmlAttribute] public string SessionSpacing { get; set; }
        /// <summary>The most messages of the category in one session.</summary>
        [XmlAttribute] public string PerSession { get; set; }
    }

    public class CloudConfiguration
    {
        /// <summary>The digests' URLs.</summary>
        [XmlArrayItem("Digest")]
        public Digest[] CmsDigests { get; set; }

        /// <summary>The certificate (base64 DER) whose key signs the digests' tokens.</summary>
        public string MessagePublicKey { get; set; }

        public UpeUrl UpeUrl { get; set; }

        [XmlArrayItem("PublicKey")]
        public PublicKey[] PublicKeyList { get; set; }
    }

    public class Digest
    {
        [XmlAttribute] public string Name { get; set; }
    }

    public class UpeUrl
    {
        [XmlAttribute("UpeLocation")]
        public string Location { get; set; }

        [XmlIgnore]
        public Uri UpeLocation => string.IsNullOrEmpty(Location) ? null : new Uri(Location);

        /// <summary>The countries served (comma list); empty serves all.</summary>
        [XmlAttribute] public string Country { get; set; }
    }

    public class PublicKey
    {
        [XmlAttribute] public string KeyValue { get; set; }
    }

    public class Item
    {
        [XmlAttribute] public string ItemId { get; set; }
    }

    public class Text
    {
        [XmlAttribute] public string AppId { get; set; }
        [XmlAttribute] public string Lang { get; set; }
        [XmlAttribute] public string Id { get; set; }
        [XmlAttribute] public string Data { get; set; }
    }
}
