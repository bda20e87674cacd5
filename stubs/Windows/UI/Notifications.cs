// Stand-in for the Windows Runtime toast notifications and the OS's notification centre. A shown toast is kept
// in the notification centre's history, a folder per app id ("Notifications/<app id>" in the user's local
// application data), one XML file per toast named by its tag, so another process sees it too.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Windows.Data.Xml.Dom
{
    public class XmlDocument
    {
        public string Content { get; private set; }

        public void LoadXml(string xml)
        {
            new System.Xml.XmlDocument().LoadXml(xml);
            Content = xml;
        }

        public string GetXml() => Content;
    }
}

namespace Windows.UI.Notifications
{
    using Windows.Data.Xml.Dom;

    public class ToastNotification
    {
        public ToastNotification(XmlDocument content)
        {
            Content = content;
        }

        public XmlDocument Content { get; }

        public string Tag { get; set; }
    }

    public class ToastNotifier
    {
        private readonly string _applicationId;

        internal ToastNotifier(string applicationId)
        {
            _applicationId = applicationId;
        }

        public void Show(ToastNotification notification)
        {
            var folder = ToastNotificationHistory.FolderOf(_applicationId);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, (notification.Tag ?? System.Guid.NewGuid().ToString()) + ".xml"), notification.Content.GetXml());
        }
    }

    public class ToastNotificationHistory
    {
        internal static string FolderOf(string applicationId)
        {
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Notifications", applicationId ?? "default");
        }

        public IReadOnlyList<ToastNotification> GetHistory(string applicationId)
        {
            var folder = FolderOf(applicationId);
            if (!Directory.Exists(folder))
                return new List<ToastNotification>();
            return Directory.GetFiles(folder, "*.xml").Select(file =>
            {
                var content = new XmlDocument();
                content.LoadXml(File.ReadAllText(file));
                return new ToastNotification(content) { Tag = Path.GetFileNameWithoutExtension(file) };
            }).ToList();
        }

        public void Clear(string applicationId)
        {
            var folder = FolderOf(applicationId);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
    }

    public static class ToastNotificationManager
    {
        public static ToastNotificationHistory History { get; } = new ToastNotificationHistory();

        public static ToastNotifier CreateToastNotifier(string applicationId)
        {
            return new ToastNotifier(applicationId);
        }
    }
}
