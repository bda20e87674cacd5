// Stand-in for System.Management (WMI): method calls on class instances (ManagementObject.InvokeMethod). A class of the
// model that has methods derives from WmiMethodClass; one object of it per process answers the calls, with the
// in-parameters by name, and gives the out-parameters by name. A method the class does not have is an error, as in WMI.
using System.Collections.Generic;
using System.Linq;

namespace System.Management
{
    public abstract class WmiMethodClass : WmiClass
    {
        /// <returns>The out-parameters; null when the class has no such method.</returns>
        public abstract IDictionary<string, object> Invoke(string methodName, IDictionary<string, object> inParameters);
    }

    public class InvokeMethodOptions
    {
    }

    internal static class WmiMethods
    {
        private static readonly Dictionary<string, WmiMethodClass> _classes = new Dictionary<string, WmiMethodClass>(StringComparer.OrdinalIgnoreCase);

        internal static ManagementBaseObject Invoke(string className, string methodName, ManagementBaseObject inParameters)
        {
            WmiMethodClass wmiClass;
            lock (_classes)
            {
                if (!_classes.TryGetValue(className, out wmiClass))
                    _classes[className] = wmiClass = typeof(WmiMethods).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(WmiMethodClass)) && !t.IsAbstract)
                        .Select(t => (WmiMethodClass)Activator.CreateInstance(t, true))
                        .FirstOrDefault(c => string.Equals(c.Name, className, StringComparison.OrdinalIgnoreCase));
            }
            var result = wmiClass?.Invoke(methodName, inParameters?.Values ?? new Dictionary<string, object>())
                ?? throw new ManagementException("Invalid method " + methodName);
            return new ManagementBaseObject("__PARAMETERS", result);
        }
    }
}
