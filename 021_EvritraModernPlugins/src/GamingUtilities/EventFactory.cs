/*
 * Builds telemetry UserEvent objects named "TaskAction", classified as optional diagnostic data
 * and stamped with the local time. Their variables carry task details as name/value strings. The
 * two factory methods differ only in which variables they include: CreatePluginEvent carries a
 * task count, and CreateTaskActionEvent carries a trigger type instead. The nested Constants
 * classes hold the event name, the variable names and some variable values shared with callers.
 */
using Evritra.ImController.EventLogging.Model;
using System;
using System.Collections.Generic;

namespace Evritra.Modern.Plugins.GamingUtilities
{
    class EventFactory
    {
        /// <summary>
        /// Adds seven variables, one per argument, in argument order. All of them are strings, so
        /// callers pass counts and durations already formatted; MetricCollection, for example,
        /// passes "1" as the count and "" for the duration.
        /// </summary>
        public static UserEvent CreatePluginEvent(string taskName, string trigger, string taskcount, string taskparm, string taskduration, string taskresultcode, string taskresultdesc)
        {
            UserEvent phrUserEvent = new UserEvent(EventFactory.Constants.EventNames.TaskAction, DataClassification.OptionalDiagnosticData, DateTime.Now);
            phrUserEvent.Variables = new List<UserEventVariable>()
            {
                new UserEventVariable(EventFactory.Constants.VariableNames.TaskName, taskName),
                new UserEventVariable(EventFactory.Constants.VariableNames.Trigger, trigger),
                new UserEventVariable(EventFactory.Constants.VariableNames.TaskCount, taskcount),
                new UserEventVariable(EventFactory.Constants.VariableNames.TaskParm, taskparm),
                new UserEventVariable(EventFactory.Constants.VariableNames.TaskDuration, taskduration),
                new UserEventVariable(EventFactory.Constants.VariableNames.TaskResultCode, taskresultcode),
                new UserEventVariable(EventFactory.Constants.VariableNames.TaskResultDesc, taskresultdesc)
            };
            return phrUserEvent;
        }

        /// <summary>
        /// Replaces TaskCount with TriggerType and takes the duration as its last argument. Both
        /// factories take seven strings, so a caller switching between them must reorder its
        /// arguments; a misplaced argument still compiles.
        /// </summary>
        public static UserEvent CreateTaskActionEvent(string taskName, string triggerType, string trigger, string taskParm, string taskResultCode, string taskResultDesc, string taskDuration)
        {
            UserEvent phrUserEvent = new UserEvent(EventFactory.Constants.EventNames.TaskAction, DataClassification.OptionalDiagnosticData, DateTime.Now);
            phrUserEvent.Variables = new List<UserEventVariable>()
            {
                new UserEventVariable(EventFactory.Constants.VariableNames.TaskName, taskName),
                new UserEventVariable(EventFactory.Constants.VariableNames.TriggerType, triggerType),
                new UserEventVariable(EventFactory.Constants.VariableNames.Trigger, trigger),
                new UserEventVariable(EventFactory.Constants.VariableNames.TaskParm, taskParm),
                new UserEventVariable(EventFactory.Constants.VariableNames.TaskResultCode, taskResultCode),
                new UserEventVariable(EventFactory.Constants.VariableNames.TaskResultDesc, taskResultDesc),
                new UserEventVariable(EventFactory.Constants.VariableNames.TaskDuration, taskDuration)
            };
            return phrUserEvent;
        }

        /// <summary>
        /// These strings are the names and values written into every event built here, so changing
        /// one changes all of those events.
        /// </summary>
        public static class Constants
        {
            public static class EventNames
            {
                public const string TaskAction = "TaskAction";
            }

            public static class TaskNameValues
            {
                public const string MessageClicked = "Message-Clicked";
            }

            public static class TriggerTypeValues
            {
                /// <summary>
                /// Values meant for the TriggerType variable.
                /// </summary>
                public const string Event = "event";
                public const string Request = "request";
            }

            public static class VariableNames
            {
                public const string TaskName = "TaskName";
                public const string TriggerType = "TriggerType";
                public const string Trigger = "Trigger";
                public const string TaskCount = "TaskCount";
                public const string TaskParm = "TaskParm";
                public const string TaskDuration = "TaskDuration";
                public const string TaskResultCode = "TaskResultCode";
                public const string TaskResultDesc = "TaskResultDesc";

            }
        }
    }
}
