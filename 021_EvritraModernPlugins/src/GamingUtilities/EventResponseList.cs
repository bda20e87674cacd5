/*
 * Streams intermediate responses to a client while a request stays open. Each CreateEventResponse
 * call registers its own auto-reset handle, and SetEvent signals every registered handle. Each
 * waiting call then fetches fresh data and pushes it through the intermediate callback as a 50%
 * incomplete response. The loop ends on cancellation, after a 30-second wait with no signal, or
 * when the data function returns null. The call then makes one more fetch and returns it as the
 * final complete response.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.GamingUtilities
{
    class EventResponseList
    {
        List<EventWaitHandle> event_list = new List<EventWaitHandle>();
        object event_lock = new object();
        private string _name;
        private string _returnType;
        private string _version;
        public EventResponseList(string name, string returnType, string version)
        {
            _name = name;
            _returnType = returnType;
            _version = version;
        }

        void Add(EventWaitHandle handle)
        {
            lock (event_lock)
            {
                event_list.Add(handle);
            }
        }
        void Del(EventWaitHandle handle)
        {
            lock (event_lock)
            {
                event_list.Remove(handle);
            }
        }
        public void SetEvent()
        {
            lock (event_lock)
            {
                foreach ( var item in event_list)
                {
                    item.Set();
                }
            }
        }
        public Task<BrokerResponseTask> CreateEventResponse(
        Func<string>            FunGetResponse,
        Func<string, bool>      intermediateResponseFunction,
        CancellationToken       cancellationToken)
        {
            // The handle starts signalled, so the first pass of the loop sends data at once
            // instead of waiting for the first SetEvent.
            var handle = new EventWaitHandle(false, EventResetMode.AutoReset);
            handle.Set();
            Add(handle);

            try
            {
                while (true)
                {
                    // WaitAny returns 0 for the handle, 1 for cancellation and
                    // WaitHandle.WaitTimeout after 30 000 ms, so only index 0 continues the loop.
                    int ret = WaitHandle.WaitAny(new[] { handle, cancellationToken.WaitHandle },1000 * 30);
                    Logger.Log(Logger.LogSeverity.Informational, "{0} {1} CreateEventResponse WaitHandle ret {2}", _name, _returnType, ret);
                    if (ret != 0)
                    {
                        break;
                    }
                    string xmlData = FunGetResponse.Invoke();

                    if (xmlData == null)
                        break;

                    intermediateResponseFunction.Invoke(Serializer.Serialize(
                        ContractUtility.CreateContractResponse(_version, ref xmlData, _returnType, 50, false)));
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "CreateEventResponse throw exception: " + ex.Message);
            }
            // The handle is removed under the same lock SetEvent holds before it is disposed, so a
            // concurrent SetEvent cannot set a disposed handle.
            Del(handle);
            handle.Dispose();
            string xmlDataRet = FunGetResponse.Invoke();

            return Task.FromResult(ContractUtility.CreateContractResponse(_version, ref xmlDataRet, _returnType, 100, true));

        }
    }
}
