using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Plugins.Core.PointingDeviceContracts;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Evritra.Modern.Plugins.Core.PointingDevicesPlugin
{
    /// <summary>
    /// Answers the pointing device contract's requests and the host's events through the touchpad driver.
    /// Settings travel as PointingDeviceRequest/PointingDeviceResponse setting lists: on/off values as
    /// True/False, speeds as numbers; errorCode tells whether the driver call succeeded.
    /// </summary>
    internal class RequestResponder
    {
        private delegate bool Read(IPointingDevice device, ref int value);

        /// <summary>One setting of the contract: its key, how the driver reads and writes it, and its range.</summary>
        private sealed class Item
        {
            public string Key;
            public Read Get;
            public Func<IPointingDevice, int, bool> Set;
            public Read Min;
            public Read Max;
            public bool Number;
        }

        private static readonly Item[] TouchpadItems =
        {
            new Item { Key = TouchpadConstants.TouchpadEnabled, Get = (IPointingDevice d, ref int v) => d.GetTouchPad(ref v), Set = (d, v) => d.SetTouchPad(v) },
            new Item { Key = TouchpadConstants.IsTouchpadEnabledbyBIOS, Get = (IPointingDevice d, ref int v) => d.GetTouchPadBIOSStatus(ref v) },
            new Item { Key = TouchpadConstants.SupportedTouchpadSpeed, Get = (IPointingDevice d, ref int v) => d.GetTouchPadMaxSpeed(ref v), Number = true },
            new Item { Key = TouchpadConstants.TouchpadSpeed, Get = (IPointingDevice d, ref int v) => d.GetTouchPadSpeed(ref v), Set = (d, v) => d.SetTouchPadSpeed(v),
                Min = (IPointingDevice d, ref int v) => d.GetTouchPadMinSpeed(ref v), Max = (IPointingDevice d, ref int v) => d.GetTouchPadMaxSpeed(ref v), Number = true },
            new Item { Key = TouchpadConstants.TouchpadTopButtonOn, Get = (IPointingDevice d, ref int v) => d.GetTopButton(ref v), Set = (d, v) => d.SetTopButton(v) },
            new Item { Key = TouchpadConstants.TouchPadBottomButtonOn, Get = (IPointingDevice d, ref int v) => d.GetBottomButton(ref v), Set = (d, v) => d.SetBottomButton(v) },
            new Item { Key = TouchpadConstants.TouchPadLargerZoneOn, Get = (IPointingDevice d, ref int v) => d.GetTouchPadLargeZone(ref v), Set = (d, v) => d.SetTouchPadLargeZone(v) },
        };

        private static readonly Item[] TrackPointItems =
        {
            new Item { Key = TrackPointConstants.TrackPointEnabled, Get = (IPointingDevice d, ref int v) => d.GetTrackPoint(ref v), Set = (d, v) => d.SetTrackPoint(v) },
            new Item { Key = TrackPointConstants.IsTrackPointEnabledByBIOS, Get = (IPointingDevice d, ref int v) => d.GetTrackPointBIOSStatus(ref v) },
            new Item { Key = TrackPointConstants.SupportedTrackPointMaxSpeed, Get = (IPointingDevice d, ref int v) => d.GetTrackPointMaxSpeed(ref v), Number = true },
            new Item { Key = TrackPointConstants.TrackPointSpeed, Get = (IPointingDevice d, ref int v) => d.GetTrackPointSpeed(ref v), Set = (d, v) => d.SetTrackPointSpeed(v),
                Min = (IPointingDevice d, ref int v) => d.GetTrackPointMinSpeed(ref v), Max = (IPointingDevice d, ref int v) => d.GetTrackPointMaxSpeed(ref v), Number = true },
            new Item { Key = TrackPointConstants.TrackPointMiddleButtonOn, Get = (IPointingDevice d, ref int v) => d.GetMiddleButton(ref v), Set = (d, v) => d.SetMiddleButton(v) },
            new Item { Key = TrackPointConstants.TrackPointMiddleButtonAction, Get = (IPointingDevice d, ref int v) => d.GetMiddleButtonAction(ref v), Set = (d, v) => d.SetMiddleButtonAction(v) },
            new Item { Key = TrackPointConstants.TrackPointLargerZoneOn, Get = (IPointingDevice d, ref int v) => d.GetTrackPointLargerZone(ref v), Set = (d, v) => d.SetTrackPointLargerZone(v) },
            new Item { Key = TrackPointConstants.FullModeOn, Get = (IPointingDevice d, ref int v) => d.GetFullMode(ref v), Set = (d, v) => d.SetFullMode(v) },
            new Item { Key = TrackPointConstants.ClassicModeOn, Get = (IPointingDevice d, ref int v) => d.GetClassicMode(ref v), Set = (d, v) => d.SetClassicMode(v) },
            new Item { Key = TrackPointConstants.ReverseClickZoneOn, Get = (IPointingDevice d, ref int v) => d.GetClickZoneReverse(ref v), Set = (d, v) => d.SetClickZoneReverse(v) },
        };

        private static readonly Item[] AllItems = TouchpadItems.Concat(TrackPointItems).ToArray();

        private static readonly Item[] TouchpadStatusItems = TouchpadItems.Take(2).ToArray();

        /// <summary>How often the change watch reads the driver when no system change event wakes it.</summary>
        private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(250);

        /// <summary>Pulsed by the system change events to wake the change watches.</summary>
        private readonly object _systemChange = new object();

        #region Requests

        public Task<BrokerResponseTask> GetCapability(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            var list = new CapabilityList();
            using (IPointingDevice device = new SynapticsAgent())
            {
                AddCapability(list, CapabiltiyConstants.TouchpadControl, device.CanUseTouchPad());
                AddCapability(list, CapabiltiyConstants.Is5BCPPresent, device.IsSystem5BCP());
                AddCapability(list, CapabiltiyConstants.Is3Plus2BCPPresent, device.IsSystem3Plus2BCP());
                AddCapability(list, CapabiltiyConstants.Is2BCPPresent, device.IsSystem2BCP());
                AddCapability(list, CapabiltiyConstants.Is3Plus3BCPPresent, device.IsSystem3Plus3BCP());
                AddCapability(list, CapabiltiyConstants.IsPrecisionTouchPadPresent, device.IsPrecisionTouchPadPresent());
            }
            return Respond(Serializer.Serialize(new CapabilityResponse { List = list }), nameof(CapabilityResponse));
        }

        public Task<BrokerResponseTask> GetTouchpadSettings(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
            => Respond(ReadSettings(TouchpadItems));

        public Task<BrokerResponseTask> SetTouchpadSettings(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
            => WriteSettings(request, TouchpadItems);

        public Task<BrokerResponseTask> GetTrackPointSettings(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
            => Respond(ReadSettings(TrackPointItems));

        public Task<BrokerResponseTask> SetTrackPointSettings(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
            => WriteSettings(request, TrackPointItems);

        public Task<BrokerResponseTask> GetAllPointingDeviceProperties(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
            => Respond(ReadSettings(AllItems));

        public Task<BrokerResponseTask> GetTouchpadAndBIOSStatus(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
            => Respond(ReadSettings(TouchpadStatusItems));

        public Task<BrokerResponseTask> SetTouchpad(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
            => WriteSettings(request, TouchpadItems, TouchpadConstants.TouchpadEnabled);

        public Task<BrokerResponseTask> SetTouchpadSpeed(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
            => WriteSettings(request, TouchpadItems, TouchpadConstants.TouchpadSpeed);

        public Task<BrokerResponseTask> SetTopButton(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
            => WriteSettings(request, TouchpadItems, TouchpadConstants.TouchpadTopButtonOn);

        public Task<BrokerResponseTask> SetBottomButton(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
            => WriteSettings(request, TouchpadItems, TouchpadConstants.TouchPadBottomButtonOn);

        public Task<BrokerResponseTask> SetToucpadLargeZone(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
            => WriteSettings(request, TouchpadItems, TouchpadConstants.TouchPadLargerZoneOn);

        public Task<BrokerResponseTask> SetTrackPoint(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
            => WriteSettings(request, TrackPointItems, TrackPointConstants.TrackPointEnabled);

        public Task<BrokerResponseTask> SetTrackPointSpeed(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
            => WriteSettings(request, TrackPointItems, TrackPointConstants.TrackPointSpeed);

        public Task<BrokerResponseTask> SetMiddleButton(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
            => WriteSettings(request, TrackPointItems, TrackPointConstants.TrackPointMiddleButtonOn);

        public Task<BrokerResponseTask> SetMiddleButtonAction(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
            => WriteSettings(request, TrackPointItems, TrackPointConstants.TrackPointMiddleButtonAction);

        public Task<BrokerResponseTask> SetTrackPointLargeZone(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
            => WriteSettings(request, TrackPointItems, TrackPointConstants.TrackPointLargerZoneOn);

        public Task<BrokerResponseTask> SetFullMode(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
            => WriteSettings(request, TrackPointItems, TrackPointConstants.FullModeOn);

        public Task<BrokerResponseTask> SetClassicMode(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
            => WriteSettings(request, TrackPointItems, TrackPointConstants.ClassicModeOn);

        public Task<BrokerResponseTask> SetClickZoneReverse(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
            => WriteSettings(request, TrackPointItems, TrackPointConstants.ReverseClickZoneOn);

        public Task<BrokerResponseTask> ResetToDefault(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            using (IPointingDevice device = new SynapticsAgent())
            {
                if (!device.ResetToDefault())
                    return Failure("The driver did not reset the pointing devices.");
            }
            return Respond(ReadSettings(AllItems));
        }

        public Task<BrokerResponseTask> LaunchAdvancedSettings(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            using (IPointingDevice device = new SynapticsAgent())
            {
                if (!device.LaunchAdvancedSettings())
                    return Failure("The driver did not open its advanced settings.");
            }
            return Task.FromResult(new BrokerResponseTask { IsComplete = true, PercentageComplete = 100, StatusComment = "Advanced settings opened." });
        }

        /// <summary>
        /// Watches the touchpad for IntermediateResponseDuration (none: answers at once): sends its state as an
        /// intermediate response when the watch starts and each time it changes, and the last state as the final
        /// response. Get-TouchPadOnSystemChange watches the on/off and BIOS state, Get-TouchPadSettingsOnSystemChange
        /// every touchpad setting.
        /// </summary>
        public Task<BrokerResponseTask> GetTouchpadStatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            var items = string.Equals(request.Command.Name, ContractConstants.Get.CommandNameGetTouchPadSettingsOnSystemChange, StringComparison.OrdinalIgnoreCase)
                ? TouchpadItems : TouchpadStatusItems;
            var duration = TimeSpan.Zero;
            var text = ParseRequest(request)?.List?.Items.FirstOrDefault(s => s != null && s.key == TouchpadConstants.IntermediateResponseDuration)?.value;
            if (text != null && !TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out duration))
                return Failure("IntermediateResponseDuration is not a time span: " + text);

            return Task.Run(() =>
            {
                var watch = Stopwatch.StartNew();
                string last = null;
                while (true)
                {
                    var state = Serializer.Serialize(ReadSettings(items));
                    var remaining = duration - watch.Elapsed;
                    if (remaining <= TimeSpan.Zero || cancellationToken.IsCancellationRequested)
                        return Complete(state, ContractConstants.Get.DataTypePointingDeviceResponse);
                    if (state != last)
                    {
                        last = state;
                        var progress = new BrokerResponseTask
                        {
                            IsComplete = false,
                            PercentageComplete = (int)(100 * watch.Elapsed.Ticks / duration.Ticks),
                            ContractResponse = Contract(state, ContractConstants.Get.DataTypePointingDeviceResponse)
                        };
                        if (intermediateResponseFunction != null && !intermediateResponseFunction(Serializer.Serialize(progress)))
                            return Complete(state, ContractConstants.Get.DataTypePointingDeviceResponse);
                    }
                    lock (_systemChange)
                    {
                        Monitor.Wait(_systemChange, remaining < PollInterval ? remaining : PollInterval);
                    }
                }
            });
        }

        #endregion Requests

        #region Events

        public Task<EventResponse> RegistryChanged(EventReaction reaction)
        {
            Logger.Log(Logger.LogSeverity.Info, "Registry change: " + reaction.Parameter);
            return SystemChanged();
        }

        public Task<EventResponse> OnSessionChangeUser(EventReaction reaction)
        {
            Logger.Log(Logger.LogSeverity.Info, "Session change: " + reaction.Parameter);
            return SystemChanged();
        }

        public Task<EventResponse> OnUserLogon(EventReaction reaction)
        {
            Logger.Log(Logger.LogSeverity.Info, "User logon: " + reaction.Parameter);
            return SystemChanged();
        }

        /// <summary>Wakes the change watches and answers the touchpad state they will read.</summary>
        private Task<EventResponse> SystemChanged()
        {
            lock (_systemChange)
            {
                Monitor.PulseAll(_systemChange);
            }
            return Task.FromResult(new EventResponse { Data = Serializer.Serialize(ReadSettings(TouchpadStatusItems)) });
        }

        #endregion Events

        #region Settings

        private static PointingDeviceResponse ReadSettings(IEnumerable<Item> items)
        {
            var list = new SettingList();
            using (IPointingDevice device = new SynapticsAgent())
            {
                foreach (var item in items)
                    list.Items.Add(ReadSetting(device, item));
            }
            return new PointingDeviceResponse { List = list };
        }

        private static Setting ReadSetting(IPointingDevice device, Item item)
        {
            int value = 0;
            bool ok = item.Get(device, ref value);
            return new Setting
            {
                key = item.Key,
                value = !ok ? string.Empty
                    : item.Number ? value.ToString(CultureInfo.InvariantCulture)
                    : (value != (int)SPITouchPadStatusCode.TOUCHPAD_DISABLE).ToString(),
                enabled = ok ? XMLBoolean.True : XMLBoolean.False,
                errorCode = (ok ? XMLErrorCodeType.True : XMLErrorCodeType.False).ToString()
            };
        }

        /// <summary>
        /// Sets each setting of the request (only <paramref name="onlyKey"/> when given) and answers each as read
        /// back; a value out of range or of the wrong form is not set and answers errorCode False, a key that is
        /// not among <paramref name="items"/> answers NoCapability.
        /// </summary>
        private static Task<BrokerResponseTask> WriteSettings(ContractRequest request, Item[] items, string onlyKey = null)
        {
            var settings = ParseRequest(request)?.List?.Items.Where(s => s != null).ToList();
            if (settings == null || settings.Count == 0)
                return Failure("The request holds no PointingDeviceRequest settings.");

            var list = new SettingList();
            using (IPointingDevice device = new SynapticsAgent())
            {
                foreach (var setting in settings)
                {
                    var item = items.FirstOrDefault(i => string.Equals(i.Key, setting.key, StringComparison.OrdinalIgnoreCase)
                                                         && (onlyKey == null || i.Key == onlyKey));
                    if (item == null)
                    {
                        list.Items.Add(new Setting { key = setting.key, value = setting.value, errorCode = XMLErrorCodeType.NoCapability.ToString() });
                        continue;
                    }
                    bool ok = item.Set != null && TryParse(device, item, setting.value, out int value) && item.Set(device, value);
                    var result = ReadSetting(device, item);
                    if (!ok)
                        result.errorCode = XMLErrorCodeType.False.ToString();
                    list.Items.Add(result);
                }
            }
            return Respond(new PointingDeviceResponse { List = list });
        }

        private static bool TryParse(IPointingDevice device, Item item, string text, out int value)
        {
            value = 0;
            if (!item.Number)
            {
                if (!bool.TryParse(text?.Trim(), out bool on))
                    return false;
                value = (int)(on ? SPITouchPadStatusCode.TOUCHPAD_ENABLE : SPITouchPadStatusCode.TOUCHPAD_DISABLE);
                return true;
            }
            int min = 0, max = 0;
            return int.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value)
                   && item.Min(device, ref min) && item.Max(device, ref max) && value >= min && value <= max;
        }

        private static PointingDeviceRequest ParseRequest(ContractRequest request)
        {
            try
            {
                return Serializer.Deserialize<PointingDeviceRequest>(request.Command.Parameter);
            }
            catch (InvalidOperationException ex)
            {
                Logger.Log(ex, "Malformed PointingDeviceRequest.");
                return null;
            }
        }

        private static void AddCapability(CapabilityList list, string key, bool present)
        {
            list.Items.Add(new Capability { key = key, value = present.ToString() });
        }

        #endregion Settings

        #region Responses

        private static Task<BrokerResponseTask> Respond(PointingDeviceResponse response)
            => Respond(Serializer.Serialize(response), ContractConstants.Get.DataTypePointingDeviceResponse);

        private static Task<BrokerResponseTask> Respond(string data, string dataType) => Task.FromResult(Complete(data, dataType));

        private static BrokerResponseTask Complete(string data, string dataType)
            => new BrokerResponseTask { IsComplete = true, PercentageComplete = 100, ContractResponse = Contract(data, dataType) };

        private static ContractResponse Contract(string data, string dataType)
            => new ContractResponse { ContractVersion = ContractConstants.Get.ContractVersion, Response = new ResponseData { DataType = dataType, Data = data } };

        private static Task<BrokerResponseTask> Failure(string message)
            => Task.FromResult(new BrokerResponseTask { IsComplete = true, PercentageComplete = 100, StatusComment = message, Error = new FailureData { ErrorCode = -1, Message = message } });

        #endregion Responses
    }
}
