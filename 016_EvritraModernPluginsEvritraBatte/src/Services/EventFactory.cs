using Evritra.ImController.EventLogging.Model;
using System.Collections.Generic;
using System;

namespace Evritra.Modern.Plugins.EvritraBatteryGaugePackage.IdeaIntelligentCoolingMetrics.Services
{
    // Represents a class that will help create events
    internal class EventFactory
    {
        // Creates an IdeaITS status event based on the information passed in
        public static UserEvent CreateIdeaITSStatusEvent(string strITSStatusInfo)
        {
            var userEvent = new UserEvent(Constants.EventNames.ITSStatusJson, DataClassification.OptionalDiagnosticData, DateTime.Now)
            {
                Variables = new List<UserEventVariable>
                {
                    new UserEventVariable(Constants.ITSVariableNames.ITSStatus, strITSStatusInfo)
                }
            };

            return userEvent;
        }

        /// <summary>
        /// Create BatteryUsage event
        /// </summary>
        /// <param name="batterySlotNumber">Current slot number with its total number</param>
        /// <param name="chargeCycleCount">The battery charge cycle count</param>
        /// <param name="fullChargeCapacity">The battery full charge capacity now</param>
        /// <param name="designCapacity">The users design capacity of this battery</param>
        /// <param name="retentionRate">Calculated battery retention rate</param>
        /// <param name="firstUseDate">The date it is first used by the user</param>
        /// <param name="batteryAgeInMonths">Calculated battery age in months, whole number round-up</param>
        public static UserEvent CreateBatteryUsageEvent(
            string batterySlotNumber, 
            string chargeCycleCount, 
            string fullChargeCapacity, 
            string designCapacity, 
            string retentionRate, 
            string firstUseDate, 
            string batteryAgeInMonths)
        {
            var userEvent = new UserEvent(Constants.EventNames.BatteryUsage, DataClassification.OptionalDiagnosticData, DateTime.Now)
            {
                Variables = new List<UserEventVariable>
                {
                    new UserEventVariable(Constants.BatteryVariableNames.SlotNumber, batterySlotNumber),
                    new UserEventVariable(Constants.BatteryVariableNames.ChargeCycleCount, chargeCycleCount),
                    new UserEventVariable(Constants.BatteryVariableNames.FullChargeCapacity, fullChargeCapacity),
                    new UserEventVariable(Constants.BatteryVariableNames.DesignCapacity, designCapacity),
                    new UserEventVariable(Constants.BatteryVariableNames.RetentionRate, retentionRate),
                    new UserEventVariable(Constants.BatteryVariableNames.FirstUseDate, firstUseDate),
                    new UserEventVariable(Constants.BatteryVariableNames.BatteryAgeInMonths, batteryAgeInMonths)

                }
            };

            return userEvent;
        }

        public static class Constants
        {
            public static class BatteryVariableNames
            {
                public const string SlotNumber = "SlotNumber";
                public const string ChargeCycleCount = "CycleCount";
                public const string FullChargeCapacity = "FullChargeCapacity";
                public const string DesignCapacity = "DesignCapacity";
                public const string RetentionRate = "RetentionRate";
                public const string FirstUseDate = "FirstUseDate";
                public const string BatteryAgeInMonths = "BatteryAgeInMonths";
            }
            
            public static class EventNames
            {
                public const string ITSStatusJson = "9D44MKUAG915";
                public const string BatteryUsage = "BatteryUsage";
            }

            public static class ITSVariableNames
            {
                public const string ITSStatus = "its_status_json";
            }
        }
    }
}
