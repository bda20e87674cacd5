// Stand-in for System.Management (WMI): a class instance as the searcher returns it, and its properties.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Management
{
    public class ManagementBaseObject
    {
        internal readonly Dictionary<string, object> Values;

        internal ManagementBaseObject(string className, IDictionary<string, object> values)
        {
            ClassName = className;
            Values = new Dictionary<string, object>(values, StringComparer.OrdinalIgnoreCase);
        }

        public string ClassName { get; }

        /// <summary>A property the class does not have is a "Not found" error, as in WMI.</summary>
        public object this[string propertyName]
        {
            get => Values.TryGetValue(propertyName, out var value) ? value : throw new ManagementException("Not found");
            set => Values[propertyName] = value;
        }

        public PropertyDataCollection Properties => new PropertyDataCollection(this);
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(string className, IDictionary<string, object> values) : base(className, values)
        {
        }

        /// <summary>An empty set of in-parameters for a method of the class (see WmiMethods).</summary>
        public ManagementBaseObject GetMethodParameters(string methodName) => new ManagementBaseObject("__PARAMETERS", new Dictionary<string, object>());

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options) => WmiMethods.Invoke(ClassName, methodName, inParameters);
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }

    public class PropertyDataCollection : IEnumerable<PropertyData>
    {
        private readonly ManagementBaseObject _owner;

        internal PropertyDataCollection(ManagementBaseObject owner)
        {
            _owner = owner;
        }

        public PropertyData this[string propertyName] => new PropertyData(propertyName, _owner[propertyName]);

        public IEnumerator<PropertyData> GetEnumerator() => _owner.Values.Select(p => new PropertyData(p.Key, p.Value)).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            _objects = objects;
        }

        public IEnumerator GetEnumerator() => _objects.GetEnumerator();
    }
}
