// Stand-in for the Windows Task Scheduler 2.0 COM interop (taskschd.dll): the members the parts call.
// A registered task is kept as its XML file under a tasks folder, as Windows keeps it under System32\Tasks
// (TASKS_DIR, else "Tasks" in the temporary folder); nothing here runs the tasks.
using System;
using System.IO;
using System.Xml.Linq;

namespace TaskScheduler
{
    public enum _TASK_CREATION
    {
        TASK_VALIDATE_ONLY = 1,
        TASK_CREATE = 2,
        TASK_UPDATE = 4,
        TASK_CREATE_OR_UPDATE = 6,
    }

    public enum _TASK_LOGON_TYPE
    {
        TASK_LOGON_SERVICE_ACCOUNT = 5,
    }

    public interface ITaskFolder
    {
        void RegisterTask(string Path, string XmlText, int flags, object UserId, object password, _TASK_LOGON_TYPE LogonType, object sddl);
        void DeleteTask(string Name, int flags);
    }

    public class TaskSchedulerClass
    {
        private bool _connected;

        public void Connect(object serverName, object user, object domain, object password)
        {
            _connected = true;
        }

        public ITaskFolder GetFolder(string Path)
        {
            if (!_connected)
                throw new InvalidOperationException("The Task Scheduler service is not connected.");
            var folder = new TaskFolder(Path);
            if (!Directory.Exists(folder.FullPath(string.Empty)))
                throw new FileNotFoundException("No such task folder", Path);
            return folder;
        }

        private class TaskFolder : ITaskFolder
        {
            private readonly string _path;

            public TaskFolder(string path)
            {
                _path = path ?? @"\";
            }

            public string FullPath(string name)
            {
                var root = Environment.GetEnvironmentVariable("TASKS_DIR") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Tasks");
                Directory.CreateDirectory(root);
                var relative = (_path + @"\" + name).Replace('\\', System.IO.Path.DirectorySeparatorChar).Trim(System.IO.Path.DirectorySeparatorChar);
                return System.IO.Path.Combine(root, relative);
            }

            public void RegisterTask(string Path, string XmlText, int flags, object UserId, object password, _TASK_LOGON_TYPE LogonType, object sddl)
            {
                XDocument.Parse(XmlText);
                var file = FullPath(Path);
                var exists = File.Exists(file);
                if (exists && (flags & (int)_TASK_CREATION.TASK_UPDATE) == 0)
                    throw new IOException("The task already exists: " + Path);
                if (!exists && (flags & (int)_TASK_CREATION.TASK_CREATE) == 0)
                    throw new FileNotFoundException("No such task", Path);
                if ((flags & (int)_TASK_CREATION.TASK_VALIDATE_ONLY) == 0)
                {
                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
                    File.WriteAllText(file, XmlText);
                }
            }

            public void DeleteTask(string Name, int flags)
            {
                var file = FullPath(Name);
                if (!File.Exists(file))
                    throw new FileNotFoundException("No such task", Name);
                File.Delete(file);
            }
        }
    }
}
