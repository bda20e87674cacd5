// Stand-in for GameDetectHelper.dll, the game detection library of the gaming system plug-in. The games are those of
// the game list: GAME_LIST, else gamelist.txt beside this library, one program (name or full path) a line. A running
// process is a game when its program (its command line's first word, or its name) is on the list. While detection is
// on, the processes are looked at twice a second; when the number of games running changes it is written to the
// registry (GameStartEvent\GameRunningState) and the plug-in's event handle is set, as the detection service does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Contracts.GameDetect;
using Microsoft.Win32;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    public class GameDetectHelper
    {
        private EventWaitHandle _gameEvent;
        private Timer _timer;
        private bool _enabled = true;
        private int _running = -1;

        private static string ListPath => Environment.GetEnvironmentVariable("GAME_LIST")
            ?? Path.Combine(Path.GetDirectoryName(typeof(GameDetectHelper).Assembly.Location), "gamelist.txt");

        public CapabilityResponse GetCapability() => new CapabilityResponse { Capabilities = CapabilityType.GameDetectfeature };

        public GetRunningGamelistResponse GetRunningGamelist()
        {
            var games = File.Exists(ListPath) ? File.ReadAllLines(ListPath).Select(l => l.Trim()).Where(l => l.Length > 0).ToList() : new List<string>();
            var running = new List<RunGameInformation>();
            foreach (var process in Process.GetProcesses())
            {
                string program, processName;
                try
                {
                    program = File.ReadAllText("/proc/" + process.Id + "/cmdline").Split('\0')[0];
                    processName = process.ProcessName;
                }
                catch (Exception e) when (e is IOException || e is InvalidOperationException)
                {
                    continue; // the process has ended
                }
                var name = Path.GetFileName(program);
                if (games.Any(g => g == program || g == name || g == processName))
                    running.Add(new RunGameInformation { AppName = name, AppPath = program, processid = process.Id, isGameProcess = 1 });
            }
            return new GetRunningGamelistResponse { gameitem = running.ToArray() };
        }

        public GamingZoneCommonResponse SetGameDetectState(SetGameDetectStateRequest request)
        {
            if (request?.benablemonitor == null)
                return new GamingZoneCommonResponse { Didsuccess = "Failed" };
            _enabled = request.benablemonitor.Value;
            return new GamingZoneCommonResponse { Didsuccess = "Success" };
        }

        public void RegisterGameEventCallback(EventWaitHandle gameEvent)
        {
            _gameEvent = gameEvent;
            _timer = new Timer(_ => Look(), null, 0, 500);
        }

        private void Look()
        {
            if (!_enabled)
                return;
            int running = GetRunningGamelist().gameitem.Length;
            if (running == _running)
                return;
            bool first = _running < 0;
            _running = running;
            if (first && running == 0)
                return;
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + GameDetectRegString.RegGameEventPath, GameDetectRegString.RegGameEventValue, running);
            _gameEvent?.Set();
        }
    }
}
