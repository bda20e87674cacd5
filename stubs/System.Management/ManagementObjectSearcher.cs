// Stand-in for System.Management (WMI): WQL data queries over the in-memory model (WmiModel).
// "SELECT <properties> FROM <class> [WHERE <property> = <value> [AND ...]]"; string values in quotes,
// compared without regard to case as WMI does.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementScope
    {
        public ManagementScope() : this(@"\\.\root\cimv2")
        {
        }

        public ManagementScope(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>The model is in this process: there is nothing to connect to.</summary>
        public void Connect()
        {
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private static readonly Regex Select = new Regex(@"^\s*select\s+.+?\s+from\s+(\w+)(?:\s+where\s+(.+?))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Condition = new Regex(@"^\s*(\w+)\s*(=|<>|!=)\s*(?:'([^']*)'|""([^""]*)""|(\S+))\s*$");

        public ManagementObjectSearcher(string queryString) : this(new ManagementScope(), new ObjectQuery(queryString))
        {
        }

        public ManagementObjectSearcher(string scope, string queryString) : this(new ManagementScope(scope), new ObjectQuery(queryString))
        {
        }

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            Scope = scope;
            Query = query;
        }

        public ManagementScope Scope { get; }

        public ObjectQuery Query { get; }

        public ManagementObjectCollection Get()
        {
            var match = Select.Match(Query.QueryString ?? string.Empty);
            if (!match.Success)
                throw new ManagementException("Invalid query");
            var conditions = match.Groups[2].Success
                ? Regex.Split(match.Groups[2].Value, @"\s+and\s+", RegexOptions.IgnoreCase).Select(c => Condition.Match(c)).ToList()
                : new List<Match>();
            if (conditions.Any(c => !c.Success))
                throw new ManagementException("Invalid query");
            var objects = WmiModel.Instances(Scope.Path, match.Groups[1].Value);
            return new ManagementObjectCollection(objects.Where(o => conditions.All(c => Holds(o, c))).ToList());
        }

        private static bool Holds(ManagementObject o, Match condition)
        {
            o.Values.TryGetValue(condition.Groups[1].Value, out var value);
            var wanted = condition.Groups[3].Success ? condition.Groups[3].Value : condition.Groups[4].Success ? condition.Groups[4].Value : condition.Groups[5].Value;
            var equal = string.Equals(Convert.ToString(value, Globalization.CultureInfo.InvariantCulture), wanted, StringComparison.OrdinalIgnoreCase);
            return condition.Groups[2].Value == "=" ? equal : !equal;
        }

        public void Dispose()
        {
        }
    }
}
