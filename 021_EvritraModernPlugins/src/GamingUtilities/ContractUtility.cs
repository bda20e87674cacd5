/*
 * Builds the broker responses the plugin returns. CallFunction runs a contract handler
 * synchronously and wraps its result in an already completed task. If the handler throws, it logs
 * the command and message and returns the empty response instead. CreateContractResponse packs
 * data and its type into a response with the given progress. Every response built here sets
 * KeepAliveMinutes to int.MaxValue.
 */
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.Resources;
using System.Threading.Tasks;

namespace Evritra.Modern.Plugins.GamingUtilities
{
    class ContractUtility
    {
        /// <summary>
        /// Returns a finished response (100%, IsComplete) whose data and data type are both empty
        /// strings. CallFunction uses it as the fallback when a handler throws.
        /// </summary>
        public static BrokerResponseTask GetEmptyResponse()
        {
            return new BrokerResponseTask
            {
                ContractResponse = new ContractResponse() { Response = new ResponseData { Data = string.Empty, DataType = String.Empty } },
                PercentageComplete = 100,
                IsComplete = true,
                KeepAliveMinutes = int.MaxValue
            };
        }
        public static Task<BrokerResponseTask> CallFunction(Func<ContractRequest, BrokerResponseTask> function, ref ContractRequest contractRequest)
        {
            BrokerResponseTask ret = null;
            try
            {
                ret = function(contractRequest);
            }
            catch(Exception ex)
            {
                // The command name and the exception message are joined with no separator.
                Logger.Log(Logger.LogSeverity.Error, contractRequest.Command+ex.Message);
                ret = GetEmptyResponse();
            }
            return Task.FromResult(ret);
        }
        public static BrokerResponseTask CreateContractResponse
        (
            string contractVer,
            ref string xmlData,
            string returnType,
            int progress = 100,
            bool isComplete = true
        )
        {
            var response = new ContractResponse
            {
                ContractVersion = contractVer,
                Response = new ResponseData { Data = xmlData, DataType = returnType }
            };

            return new BrokerResponseTask
            {
                IsComplete = isComplete,
                PercentageComplete = progress,
                ContractResponse = response,
                KeepAliveMinutes = int.MaxValue
            };

        }

    }
}
