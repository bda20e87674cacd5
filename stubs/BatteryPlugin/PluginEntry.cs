// Stand-in for the host's battery information plug-in (a device). It serves the battery contract's Get command
// with its data, a BatteryInformationResponse: the XML file that BATTERY_DATA names, else batteries.xml
// beside this assembly (no file: no battery).
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Evritra.Modern.CoreTypes.Contracts.SystemInformation.BatteryInformation;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.ImController.ImClient.Plugin;

namespace BatteryPlugin
{
    public class PluginEntry : IPlugin
    {
        private readonly PluginEntryWrapper _wrapper;

        public PluginEntry()
        {
            var mapper = new CommandMapper();
            mapper.RegisterRequestCommandHandler(BatteryContractConstants.Get.ContractName, BatteryContractConstants.Get.CommandNameGetBatteryInformation, GetBatteryInformation);
            _wrapper = new PluginEntryWrapper(mapper);
        }

        public string HandleEvent(string eventReaction)
        {
            return _wrapper.HandleEvent(eventReaction);
        }

        public string HandleAppRequest(string contractRequestXml, Func<string, bool> responseFunction, WaitHandle cancelEvent)
        {
            return _wrapper.HandleAppRequest(contractRequestXml, responseFunction, cancelEvent);
        }

        private static Task<BrokerResponseTask> GetBatteryInformation(ContractRequest request, Func<string, bool> intermediate, CancellationToken cancellationToken)
        {
            var path = Environment.GetEnvironmentVariable("BATTERY_DATA");
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(Path.GetDirectoryName(typeof(PluginEntry).Assembly.Location), "batteries.xml");
            var batteries = File.Exists(path) ? XDocument.Load(path).Root.ToString(SaveOptions.DisableFormatting) : "<BatteryInformationResponse><BatteryList /></BatteryInformationResponse>";
            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = new ContractResponse
                {
                    Response = new ResponseData { DataType = "BatteryInformationResponse", Data = batteries }
                }
            });
        }
    }
}
