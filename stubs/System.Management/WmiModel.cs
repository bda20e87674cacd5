// Stand-in for System.Management (WMI): the in-memory model of WMI class instances that the searcher queries.
// Each class is a WmiClass subclass in this assembly (see Classes/), found at first use; it names its WMI
// namespace and gives the instances this machine starts with. Instances can be added and removed at run time.
using System.Collections.Generic;
using System.Linq;

namespace System.Management
{
    /// <summary>A WMI class of the model: its namespace (e.g. root\cimv2), name and starting instances.</summary>
    public abstract class WmiClass
    {
        public abstract string Namespace { get; }

        public virtual string Name => GetType().Name;

        public abstract IEnumerable<IDictionary<string, object>> Instances();
    }

    public static class WmiModel
    {
        private static readonly object _lock = new object();
        private static readonly Dictionary<string, List<Dictionary<string, object>>> _classes = new Dictionary<string, List<Dictionary<string, object>>>();

        static WmiModel()
        {
            foreach (var type in typeof(WmiModel).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(WmiClass)) && !t.IsAbstract))
            {
                var wmiClass = (WmiClass)Activator.CreateInstance(type, true);
                foreach (var properties in wmiClass.Instances())
                    Add(wmiClass.Namespace, wmiClass.Name, properties);
            }
        }

        /// <summary>"\\.\root\cimv2", "ROOT\CIMV2" and "root/cimv2" all name the same namespace.</summary>
        internal static string NormalizeNamespace(string path)
        {
            var value = (path ?? string.Empty).Replace('/', '\\').TrimStart('\\');
            if (path != null && path.Replace('/', '\\').StartsWith(@"\\"))
                value = value.Substring(value.IndexOf('\\') + 1);
            return value.ToLowerInvariant();
        }

        private static string Key(string wmiNamespace, string className) => NormalizeNamespace(wmiNamespace) + ":" + className.ToLowerInvariant();

        public static void Add(string wmiNamespace, string className, IDictionary<string, object> properties)
        {
            lock (_lock)
            {
                if (!_classes.TryGetValue(Key(wmiNamespace, className), out var instances))
                    _classes[Key(wmiNamespace, className)] = instances = new List<Dictionary<string, object>>();
                instances.Add(new Dictionary<string, object>(properties, StringComparer.OrdinalIgnoreCase));
            }
        }

        /// <summary>Removes the instances of a class whose property has the value given; returns how many.</summary>
        public static int Remove(string wmiNamespace, string className, string property, object value)
        {
            lock (_lock)
            {
                return _classes.TryGetValue(Key(wmiNamespace, className), out var instances)
                    ? instances.RemoveAll(i => i.TryGetValue(property, out var v) && Equals(v, value))
                    : 0;
            }
        }

        /// <summary>The instances of a class (copies), or an invalid-class error when the namespace has no such class.</summary>
        internal static List<ManagementObject> Instances(string wmiNamespace, string className)
        {
            lock (_lock)
            {
                if (!_classes.TryGetValue(Key(wmiNamespace, className), out var instances))
                    throw new ManagementException("Invalid class " + className);
                return instances.Select(i => new ManagementObject(className, i)).ToList();
            }
        }
    }

    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message)
        {
        }
    }
}
