/*
 * Entry point for a command-line plug-in that records either battery usage or an ITS mode change
 * as telemetry. The argument "BatteryUsage" hands off to BatteryUsageCollection; any other
 * argument must be four fields separated by ',' or '|': a packed mode number, the last mode's
 * start time, the event time and a session id. Main decodes the mode bits into current and last
 * mode names, classifies how the switch happened using registry timestamps, reads the installed
 * ITS version from the local machine registry, and serializes the attributes as a JSON-shaped
 * string for EventFactory and EventLogger. SESSIONOUT events and machines without a recognised
 * version are logged and skipped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Evritra.ImController.EventLogging.Model;
using Evritra.Modern.Plugins.EvritraBatteryGaugePackage.IdeaIntelligentCoolingMetrics.Services;
using Evritra.Modern.Utilities.Services.Logging;
using Microsoft.Win32;

namespace Evritra.Modern.Plugins.EvritraBatteryGaugePackage.IdeaIntelligentCoolingMetrics
{
    internal class Program
    {
        /// <summary>
        /// Set once by Main from ITSVersion(); 0 means no recognised version and stops processing.
        /// </summary>
        private static int _nITSVersion = 0;
        /// <summary>
        /// Wraps the joined attribute objects in an array under the key ITS_status; doubled braces
        /// are literal braces for string.Format.
        /// </summary>
        private static string _attributeStatusFormat = @"{{""ITS_status"": [{0}]}}";
        /// <summary>
        /// One name/value object with a trailing comma; the final comma is trimmed after all
        /// attributes are appended.
        /// </summary>
        private static string _attributeFormat = @"{{""name"":""{0}"",""value"":""{1}""}},";
        /// <summary>
        /// Filled in Main in insertion order and then serialized into the event payload.
        /// </summary>
        private static Dictionary<string, string> _attributesDictionary = new Dictionary<string, string>();

        /// <summary>
        /// Same strings as the dictionary keys that Main adds for the status event.
        /// </summary>
        public static class ITSNames
        {
            public const string SessinId = "SessinId";
            public const string CurrentMode = "CurrentMode";
            public const string LastMode = "LastMode";
            public const string LastModeStartTime = "LastModeStartTime";
            public const string Event_time = "Event_time";
            public const string ModeSwitchWay = "ModeSwitchWay";
            public const string ITSVersion = "ITSVersion";
        }

        private static void Main(string[] args)
        {
            Trace.WriteLine("BGXX 0. enter main....xxxxxx");
            Logger.Setup(new Logger.Configuration { IsEnabled = true, LogIdentifier = "Plugins.EvritraBatteryGaugePackage.IdeaIntelligentCoolingMetrics", FileSizeRollOverKb = 3 * 1024 });
            try
            {
                // Only the first argument is used; any further arguments are ignored.
                var strLaunchArgs = args.Length > 0 ? args[0] : "";
                Logger.Log(Logger.LogSeverity.Debug, string.Format("Receiving event length = {0}, arguememt = {1}", args.Length, strLaunchArgs));
                if (args.Length <= 0)
                {
                    Logger.Log(Logger.LogSeverity.Debug, "error input: args.Length <= 0");
                    return;
                }

                Trace.WriteLine("BGXX 1. args=" + strLaunchArgs);

                if (strLaunchArgs == "BatteryUsage")
                {
                    Trace.WriteLine("BGXX 1. ---collect BatteryUsage");
                    var batteryUsageCollection = new BatteryUsageCollection();
                    if (null != batteryUsageCollection)
                        batteryUsageCollection.GetBatteryUsage();
                    return;
                }

                var charSeparators = new char[] { ',', '|' };
                // Expected fields: [0] packed mode number, [1] last mode start time, [2] event
                // time, [3] session id.
                var strLaunch = strLaunchArgs.Split(charSeparators);
                if (strLaunch.Length != 4)
                {
                    Logger.Log(Logger.LogSeverity.Debug, "error args list: strLaunchArgs.Length != 4");
                    return;
                }

                _nITSVersion = ITSVersion();
                if (_nITSVersion == 0)
                {
                    Logger.Log(Logger.LogSeverity.Debug, "error ITS version: 0 == _nITSVersion");
                    return;
                }

                bool bExit = false;
                using (var cancelTokenSrc = new CancellationTokenSource(TimeSpan.FromSeconds(300)))
                {
                    // Non-numeric text throws here and is caught by the outer handler, so no event
                    // is logged.
                    var nMode = Convert.ToUInt64(strLaunch[0]);
                    // Bits 30 and up hold the current mode in the same layout as the low bits,
                    // which hold the last mode; for (1<<30)|(1<<3) the current mode is "ISTD" and
                    // the last is "BS".
                    var strCurrentMode = GetModeString(nMode >> 30);
                    var strLastMode = GetModeString(nMode);
                    var strSwitchWay = GetSwitchWay(strLaunch[0], strLaunch[2]);
                    // Maps version 5 to "5.0", 4 to "4.0" and 3 to "3.0".
                    var strITSVersion = (_nITSVersion >= 5) ? "5.0" : ((_nITSVersion >= 4) ? "4.0" : "3.0");

                    // SESSIONOUT is bit 1 of either half; such events are logged and skipped
                    // before any event is built.
                    if (strCurrentMode == "SESSIONOUT" || strLastMode == "SESSIONOUT")
                        bExit = true;

                    _attributesDictionary.Add("SessinId", strLaunch[3]);
                    _attributesDictionary.Add("CurrentMode", strCurrentMode);
                    _attributesDictionary.Add("LastMode", strLastMode);
                    _attributesDictionary.Add("LastModeStartTime", strLaunch[1]);
                    _attributesDictionary.Add("Event_time", strLaunch[2]);
                    _attributesDictionary.Add("ModeSwitchWay", strSwitchWay);
                    _attributesDictionary.Add("ITSVersion", strITSVersion);
                }

                if (bExit)
                {
                    Logger.Log(Logger.LogSeverity.Debug, "warning: don't handle SESSIONOUT event currently");
                    return;
                }

                Trace.WriteLine("BGXX 2. try to record event...._nITSVersion=" + _nITSVersion.ToString());
                var attributeBuilder = new StringBuilder();
                var attributeRightBuilder = new StringBuilder();
                foreach (var item in _attributesDictionary)
                {
				    attributeRightBuilder.AppendFormat(_attributeFormat, item.Key, item.Value);
                }

                // Result has the form {"ITS_status": [{"name":"SessinId","value":"..."},...]}.
                attributeBuilder.AppendFormat(_attributeStatusFormat, attributeRightBuilder.ToString().TrimEnd(new char[] { ',' }));
                var userEvent = EventFactory.CreateIdeaITSStatusEvent(attributeBuilder.ToString());

                EventLogger.Instance.Log(userEvent);
                Logger.Log(Logger.LogSeverity.Debug, "Recording event data:{0}{1}", Environment.NewLine, attributeBuilder.ToString());
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Debug, "Exception error@@@ message = " + ex.Message);
            }
        }

        /// <summary>seperate one bit of mode</summary>
        private static string GetSubMode(string strLast, ulong nMode, int nBit, string strCur)
        {
            // Tests bit nBit; when it is set, strCur is appended with a comma separator unless
            // strLast is still empty.
            if (1 == (nMode >> nBit & (ulong)0x01))
            {
                if (strLast.Length != 0 && strCur != null)
                    strLast += ",";

                strLast += strCur;
            }

            return strLast;
        }

        /// <summary>get the mode string from number mode</summary>
        private static string GetModeString(ulong nMode)
        {
            // Bits 0 to 10 and bit 29 each map to one name, joined in bit order; a value of 5
            // (bits 0 and 2) gives "ISTD,EP", and a value with none of these bits gives "".
            var strMode = GetSubMode("", nMode, 0, "ISTD");
            strMode = GetSubMode(strMode, nMode, 1, "SESSIONOUT");
            strMode = GetSubMode(strMode, nMode, 2, "EP");
            strMode = GetSubMode(strMode, nMode, 3, "BS");
            strMode = GetSubMode(strMode, nMode, 4, "IAP");
            strMode = GetSubMode(strMode, nMode, 5, "IAQ");
            strMode = GetSubMode(strMode, nMode, 6, "IMYHP");
            strMode = GetSubMode(strMode, nMode, 7, "IMYHS");
            strMode = GetSubMode(strMode, nMode, 8, "iEPM");
            strMode = GetSubMode(strMode, nMode, 9, "iBSM");
            strMode = GetSubMode(strMode, nMode, 10, "CQL");
            strMode = GetSubMode(strMode, nMode, 29, "others");

            return strMode;
        }

        /// <summary>check how does the mode switch happen: AUTO, TRAY or FnQ</summary>
        private static string GetSwitchWay(string strMode, string strTriggerTime)
        {
            string strSwitchWay = "AUTO";
            ulong nMode = Convert.ToUInt64(strMode);
            // Bit 60 of the packed mode marks a function-key switch; without it the result stays
            // "AUTO".
            if (1 == (nMode >> 60 & (ulong)0x01))
            {
                strSwitchWay = "FNQ";
                var rootKey = Registry.CurrentUser;
                var iTSKey = rootKey.OpenSubKey(@"Software\Evritra\BatteryGauge");
                if (iTSKey != null)
                {
                    ulong ulTime = 0, ulTime2 = 0;

                    var value = iTSKey.GetValue(@"IdeaITSToolbarInitTime");
                    if (value != null)
                        ulTime = Convert.ToUInt64(value.ToString());

                    value = iTSKey.GetValue(@"IdeaITSToolbarExitTime");
                    if (value != null)
                        ulTime2 = Convert.ToUInt64(value.ToString());

                    // Trigger time is the event time field; the stored values are compared with it
                    // in the same units.
                    ulong ulTime3 = Convert.ToUInt64(strTriggerTime);
                    // "TRAY" needs a nonzero init time no later than the trigger plus one, and
                    // either the trigger no more than 5 after the exit time or init at or after
                    // exit; init 100, exit 90 and trigger 150 give TRAY through the second test.
                    if (ulTime > 0 && ulTime - 1 <= ulTime3)
                        if (ulTime3 <= ulTime2 + 5 || ulTime >= ulTime2)
                            strSwitchWay = "TRAY";

                    iTSKey.Close();
                }
                rootKey.Close();
            }

            return strSwitchWay;
        }

        private static int ITSVersion()
        {
            int nITSVersion = 0;
            try
            {
                var regLocalM = Registry.LocalMachine;
                if (regLocalM == null) return 0; //no local machine key

                var SmartModern = regLocalM.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\LITSSVC\LNBITS\IC");
                if (SmartModern == null) return 0; //no "SYSTEM\CurrentControlSet\Services\LITSSVC\LNBITS\IC"

                var value = SmartModern.GetValue(@"Version");
                if (value != null)
                {
                    int nMainEdition = Convert.ToInt32(value.ToString());
                    // Thresholds use the high bits of Version: 24576 (6<<12) or more gives 5,
                    // 20480 up to 24575 gives 4, 16384 up to 20479 gives 3, anything lower stays
                    // 0.
                    if (nMainEdition >= (6 << 12))
                        nITSVersion = 5;
                    else if (nMainEdition < (6 << 12) && nMainEdition >= (5 << 12))
                        nITSVersion = 4;
                    else if (nMainEdition < (5 << 12) && nMainEdition >= (4 << 12))
                        nITSVersion = 3;
                }

                SmartModern.Close();
                regLocalM.Close();
            }
            catch (Exception)
            {
                // Any registry or parse failure yields 0, which makes Main stop without logging.
                nITSVersion = 0;
            }

            return nITSVersion;
        }
    }
}
