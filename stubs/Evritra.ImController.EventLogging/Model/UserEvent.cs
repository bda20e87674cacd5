// Stand-in for the maker's telemetry library: a telemetry event (name, data class, time) and its variables.
using System;
using System.Collections.Generic;

namespace Evritra.ImController.EventLogging.Model
{
    public enum DataClassification
    {
        RequiredDiagnosticData,
        OptionalDiagnosticData
    }

    public class UserEvent
    {
        public UserEvent(string name, DataClassification classification, DateTime time)
        {
            Name = name;
            Classification = classification;
            Time = time;
        }

        public string Name { get; set; }

        public DataClassification Classification { get; set; }

        public DateTime Time { get; set; }

        public List<UserEventVariable> Variables { get; set; } = new List<UserEventVariable>();
    }

    public class UserEventVariable
    {
        public UserEventVariable(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
