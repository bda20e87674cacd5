// Stand-in for the maker's service utility library: a JSON-logic rule engine. A rule is a JSON object
// {"operator": [arguments]}; "var" reads a property of the data object by name (dotted for nested ones).
// Added operators get their arguments unevaluated, with the processor and the data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Evritra.VantageService.Utilities.Jsonlogic
{
    public interface IJsonLogicProcessor
    {
        object Evaluate(JToken rule, object data);
    }

    public static class LogicOperators
    {
        internal static readonly Dictionary<string, Func<IJsonLogicProcessor, JToken[], object, object>> Added =
            new Dictionary<string, Func<IJsonLogicProcessor, JToken[], object, object>>();

        public static void AddOperator(string name, Func<IJsonLogicProcessor, JToken[], object, object> operation)
        {
            lock (Added)
                Added[name] = operation;
        }
    }

    public class LogicProcessor : IJsonLogicProcessor
    {
        public object Evaluate(JToken rule, object data)
        {
            if (rule is JArray array)
                return array.Select(item => Evaluate(item, data)).ToArray();
            if (!(rule is JObject operation) || operation.Count != 1)
                return rule is JValue value ? value.Value : rule;
            var property = operation.Properties().First();
            var args = property.Value is JArray list ? list.ToArray() : new[] { property.Value };
            Func<IJsonLogicProcessor, JToken[], object, object> added;
            lock (LogicOperators.Added)
                LogicOperators.Added.TryGetValue(property.Name, out added);
            if (added != null)
                return added(this, args, data);
            Func<int, object> arg = i => i < args.Length ? Evaluate(args[i], data) : null;
            switch (property.Name)
            {
                case "var":
                    var path = Convert.ToString(arg(0), CultureInfo.InvariantCulture);
                    object found = data;
                    foreach (var part in (path ?? string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
                        found = found?.GetValueByName(part);
                    return found ?? (args.Length > 1 ? arg(1) : null);
                case "==": case "===": return ValuesEqual(arg(0), arg(1));
                case "!=": case "!==": return !ValuesEqual(arg(0), arg(1));
                case "!": return !arg(0).IsTruthy();
                case "!!": return arg(0).IsTruthy();
                case "and":
                    object last = true;
                    foreach (var item in args)
                        if (!(last = Evaluate(item, data)).IsTruthy())
                            return last;
                    return last;
                case "or":
                    object current = false;
                    foreach (var item in args)
                        if ((current = Evaluate(item, data)).IsTruthy())
                            return current;
                    return current;
                case "if": case "?:":
                    for (var i = 0; i + 1 < args.Length; i += 2)
                        if (arg(i).IsTruthy())
                            return arg(i + 1);
                    return args.Length % 2 == 1 ? arg(args.Length - 1) : null;
                case "<": return Compare(arg(0), arg(1)) < 0 && (args.Length < 3 || Compare(arg(1), arg(2)) < 0);
                case "<=": return Compare(arg(0), arg(1)) <= 0 && (args.Length < 3 || Compare(arg(1), arg(2)) <= 0);
                case ">": return Compare(arg(0), arg(1)) > 0;
                case ">=": return Compare(arg(0), arg(1)) >= 0;
                case "in":
                    var needle = arg(0);
                    var haystack = arg(1);
                    if (haystack is string text)
                        return needle != null && text.Contains(Convert.ToString(needle, CultureInfo.InvariantCulture));
                    return haystack is IEnumerable items && items.Cast<object>().Any(item => ValuesEqual(item, needle));
                default:
                    throw new NotSupportedException("Unknown JSON-logic operator " + property.Name);
            }
        }

        private static bool ValuesEqual(object left, object right)
        {
            if (left == null || right == null)
                return left == null && right == null;
            if (IsNumber(left) && IsNumber(right))
                return Convert.ToDouble(left, CultureInfo.InvariantCulture) == Convert.ToDouble(right, CultureInfo.InvariantCulture);
            return string.Equals(Convert.ToString(left, CultureInfo.InvariantCulture), Convert.ToString(right, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
        }

        private static int Compare(object left, object right)
        {
            if (IsNumber(left) || IsNumber(right))
                return Convert.ToDouble(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(right, CultureInfo.InvariantCulture));
            return string.Compare(Convert.ToString(left, CultureInfo.InvariantCulture), Convert.ToString(right, CultureInfo.InvariantCulture), StringComparison.Ordinal);
        }

        private static bool IsNumber(object value)
        {
            return value is int || value is long || value is double || value is float || value is decimal;
        }
    }

    public static class LogicExtensions
    {
        /// <summary>JSON-logic truth: false, null, 0, "" and empty arrays are false.</summary>
        public static bool IsTruthy(this object value)
        {
            switch (value)
            {
                case null: return false;
                case bool flag: return flag;
                case string text: return text.Length > 0;
                case JValue token: return token.Value.IsTruthy();
                case IEnumerable items: return items.Cast<object>().Any();
                default:
                    try
                    {
                        return Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
                    }
                    catch (InvalidCastException)
                    {
                        return true;
                    }
            }
        }

        /// <summary>The public property of that name (any case); null when there is none.</summary>
        public static object GetValueByName(this object data, string name)
        {
            if (data is IDictionary dictionary)
                return dictionary.Contains(name) ? dictionary[name] : null;
            var property = data?.GetType().GetProperties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            return property?.GetValue(data);
        }
    }
}

namespace Evritra.VantageService.Utilities.Jsonlogic.Model
{
    /// <summary>The data object rules are evaluated against; a caller's subclass adds the properties its rules read.</summary>
    public class DefaultFilterData
    {
    }
}
