/*
 * Queries the battery contract through the IM controller broker, deserializes the XML reply into
 * the XML-mapped BatteryInformationResponse, and sends one telemetry event for each battery with
 * usable capacity figures. GetBatteryUsage drives the sequence: for each battery it gathers the
 * raw fields, and WriteEventLog derives a retention percentage and an age in months, builds the
 * event through EventFactory and logs it through the EventLogger singleton. Afterwards a registry
 * flag under the current user records whether at least one event was written. The caller blocks
 * until the work ends, and exceptions are caught and logged rather than propagated.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.CoreTypes.Contracts.SystemInformation.BatteryInformation;
using Evritra.ImController.EventLogging.Model;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.ImController.ImClient.Services;
using Evritra.Modern.Utilities.Services;
using Microsoft.Win32;
using Evritra.Modern.Utilities.Services.Logging;
using System.Xml.Serialization;
using Evritra.Modern.Plugins.EvritraBatteryGaugePackage.IdeaIntelligentCoolingMetrics.Services;

namespace Evritra.Modern.Plugins.EvritraBatteryGaugePackage.IdeaIntelligentCoolingMetrics
{
    /// <summary>Battery information for each battery</summary>
    [XmlRoot("BatteryInformation", Namespace = null)]
    public sealed class BatteryInformation
    {
        /// <summary>battery slot number</summary>
        [XmlElement("BatterySlotNumber")]
        public string BatterySlotNumber { get; set; }

        /// <summary>battery cycle count</summary>
        [XmlElement("CycleCount")]
        public string CycleCount { get; set; }

        /// <summary>battery full charge capacity</summary>
        [XmlElement("FullChargeCapacity")]
        public string FullChargeCapacity { get; set; }

        /// <summary>battery design capacity</summary>
        [XmlElement("DesignCapacity")]
        public string DesignCapacity { get; set; }

        /// <summary>battery first used date</summary>
        [XmlElement("FirstUsedDate")]
        public string FirstUsedDate { get; set; }

        /// <summary>battery manufacture date</summary>
        [XmlElement("ManufactureDate")]
        public string ManufactureDate { get; set; }
    }

    /// <summary>Battery information response from battery service</summary>
    [XmlRoot("BatteryInformationResponse", Namespace = null)]
    public sealed class BatteryInformationResponse
    {
        /// <summary>battery information list</summary>
        [XmlArray("BatteryList")]
        [XmlArrayItem("BatteryInformation", typeof(BatteryInformation))]
        public BatteryInformation[] BatteryInformationList { get; set; }
    }

    /// <summary>collect the battery information for ACK usage</summary>
    public class BatteryUsageCollection
    {
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that SetCollectFlag opens, or creates if absent.
        /// </summary>
        private static readonly string _BatteryGaugeToastPath = @"Software\Evritra\BatteryGaugeToast";
        /// <summary>
        /// DWORD value name written by SetCollectFlag: 1 after at least one event was logged, 999
        /// when none was.
        /// </summary>
        private static readonly string _CollectBatteryUsage = "CollectBatteryUsage";

        /// <summary>query battery information from "Smart Modern Service"</summary>
        public void GetBatteryUsage()
        {
            Trace.WriteLine("BGXX GetBatteryUsage #1");
            try
            {
                // Runs the async broker call on the thread pool and waits for it, so
                // GetBatteryUsage returns only after the flag is written or the run stops early; a
                // fault inside surfaces here as an AggregateException.
                Task.Run(async () =>
                {
                    // The token cancels the broker request after 300 seconds and is disposed when
                    // the lambda ends.
                    using (var cancelTokenSrc = new CancellationTokenSource(TimeSpan.FromSeconds(300)))
                    {
                        var brokerClient = new BrokerRequestAgent();

                        var contractRequest = new ContractRequest()
                        {
                            Name = BatteryContractConstants.Get.ContractName,

                            Command = new ContractCommandRequest
                            {
                                Name = BatteryContractConstants.Get.CommandNameGetBatteryInformation,
                                Parameter = string.Empty,
                                RequestType = "sync"
                            },
                        };

                        var requestTask = await brokerClient.MakeRequestAsync(contractRequest, null, cancelTokenSrc.Token);
                        // Early returns here and below skip SetCollectFlag, so the registry value
                        // keeps whatever it held before.
                        if (requestTask == null) return;
                        var responses = requestTask.ResponseRetreivalTask.Result.Task.ContractResponse.Response.Data;

                        if (responses == null) return;

                        Logger.Log(Logger.LogSeverity.Debug, "Response for [{1}]: [{2}]{0}request:{0}{3}response:{0}{4}{0}", Environment.NewLine, contractRequest.Name, contractRequest.Command.Name, contractRequest.Command.Parameter, responses);
                        // A deserialization result of null stops the run without writing the flag.
                        var retrievedBatteryInformation = Serializer.Deserialize<BatteryInformationResponse>(responses);

                        if (null == retrievedBatteryInformation) return;

                        // Becomes true once any battery's event is written; later failures don't
                        // reset it.
                        bool bWriteEventSuccess = false;
                        foreach (var batteryInfo in retrievedBatteryInformation.BatteryInformationList)
                        {
                            // Slot label combines the battery count with the reported slot, for
                            // example two batteries and slot "1" give "2-1".
                            var batterySlotNumber = string.Format("{0}-{1}", retrievedBatteryInformation.BatteryInformationList.Length, batteryInfo.BatterySlotNumber ?? "");
                            var chargeCycleCount = (batteryInfo.CycleCount ?? "");
                            var fullChargeCapacity = (batteryInfo.FullChargeCapacity ?? "");
                            var designCapacity = (batteryInfo.DesignCapacity ?? "");
                            var firstUsedDate = (batteryInfo.FirstUsedDate ?? "");
                            var manufactureDate = (batteryInfo.ManufactureDate ?? "");
                            // Batteries that report no first-use date fall back to the manufacture
                            // date, which may also be empty.
                            if (firstUsedDate == "") firstUsedDate = manufactureDate;

                            Trace.WriteLine("BGXX GetBatteryUsage #2 --> write event log");
                            bool bWriteEvent = WriteEventLog(batterySlotNumber, chargeCycleCount, fullChargeCapacity, designCapacity, firstUsedDate);
                            if (!bWriteEventSuccess)
                                bWriteEventSuccess = bWriteEvent;
                        }

                        // Written once after all batteries, with the combined result of the loop.
                        SetCollectFlag(bWriteEventSuccess);
                    }
                }).Wait();
            }
            catch (Exception e)
            {
                // Exceptions from the task arrive wrapped, so the inner exception's message
                // carries the real cause.
                Trace.WriteLine("BGXX GetBatteryUsage #3 ---> InnerException error!!!");
                Logger.Log(e, "InnerException: {0}", e.InnerException?.Message);
            }
        }

        /// <summary>write the battery information into event log</summary>
        private bool WriteEventLog(string batterySlotNumber, string chargeCycleCount, string fullChargeCapacity, string designCapacity, string firstUseDate)
        {
            // An empty rate means a capacity is missing or the design capacity is zero; such a
            // battery produces no event and returns false.
            string retentionRate = GetRetentionRate(fullChargeCapacity, designCapacity);
            if (retentionRate == "") return false;

            // May be empty when no date is known; the event is still logged with an empty age.
            string batteryAgeInMonths = GetBatteryAgeInMonths(firstUseDate);
            UserEvent userEvent = EventFactory.CreateBatteryUsageEvent(batterySlotNumber, chargeCycleCount, fullChargeCapacity, designCapacity, retentionRate, firstUseDate, batteryAgeInMonths);

            EventLogger.Instance.Log(userEvent);

            return true;
        }

        /// <summary>calculate the retention rate of the battery</summary>
        private string GetRetentionRate(string fullChargeCapacity, string designCapacity)
        {
            if (designCapacity == null || designCapacity == "") return "";
            if (fullChargeCapacity == null || fullChargeCapacity == "") return "";

            // Convert.ToInt64 throws on non-numeric text, which ends the whole collection in
            // GetBatteryUsage's catch.
            long nFullChargeCapacity = Convert.ToInt64(fullChargeCapacity);
            long nDesignCapacity = Convert.ToInt64(designCapacity);
            if (nDesignCapacity == 0) return "";
            // Percentage scaled by 100 and rounded half up: full 4321 and design 5000 give
            // 10000*4321/5000 = 8642.0, plus 0.5, truncated to 8642.
            long t = (long)(0.5 + (10000.0 * nFullChargeCapacity / nDesignCapacity));
            // Splits the scaled value into whole and two-digit fraction, so 8642 becomes "86.42"
            // and 9000 becomes "90.00".
            return string.Format("{0}.{1:D2}", t / 100, t % 100);
        }

        /// <summary>calculate the battery age in months, whole number round-up</summary>
        private string GetBatteryAgeInMonths(string firstUseDate)
        {
            if (firstUseDate == null || firstUseDate == "") return "";
            
            DateTime now = DateTime.Now; 
            // Only the first ten characters are parsed, using the current culture; a shorter
            // string throws and stops the collection.
            DateTime t1 = Convert.ToDateTime(firstUseDate.Substring(0, 10));
            TimeSpan sp = now.Subtract(t1);

            // Total days are rounded to a whole number, divided by 30 with integer division, then
            // 1 is added: 0 days gives 1, 29 gives 1, 30 gives 2, 45 gives 2.
            long nMonths = 1 + Convert.ToInt64(sp.TotalDays) / 30;
            return Convert.ToString(nMonths);
        }

        /// <summary>set the flag to indicate whether the battery usage is collected</summary>
        private void SetCollectFlag(bool bCollected)
        {
            var baseKey = Registry.CurrentUser;
            // Opens the key writable so SetValue can succeed; CreateSubKey covers the first run
            // when the key does not exist yet.
            var subKey = baseKey.OpenSubKey(_BatteryGaugeToastPath, true);
            if (subKey == null)
                subKey = baseKey.CreateSubKey(_BatteryGaugeToastPath);

            if (subKey == null) return;
            // Stores 1 when collected and 999 otherwise, as a DWORD.
            subKey.SetValue(_CollectBatteryUsage, bCollected ? 1 : 999, RegistryValueKind.DWord);
            subKey.Close();
            baseKey.Close();
        }
    }
}
