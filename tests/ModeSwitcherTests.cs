using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
using ModeSwitcher.Model;
using ModeSwitcher.Utilities;
using ModeSwitcher.ViewModel;
using Xunit;

namespace Backend.Tests
{
    /// <summary>Starts an X server for the Windows Forms timers and windows that the tests start, where none is set. It stops
    /// once this process, its one client, has ended (a server stopped before that would end the process from Xlib).</summary>
    public sealed class XDisplay
    {
        public XDisplay()
        {
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                return;
            var server = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp -terminate") { UseShellExecute = false, RedirectStandardOutput = true });
            Environment.SetEnvironmentVariable("DISPLAY", ":" + server.StandardOutput.ReadLine());
        }
    }

    /// <summary>The settings menu's choices, through its model (its view model holds WPF types and does not load under Mono).</summary>
    public class ModeSwitcherMenuTests : IClassFixture<XDisplay>
    {
        [Fact]
        public void SettingsMenuChoiceIsStoredAndShownNextTime()
        {
            var menu = new ModelSettingsMenu();
            menu.ProcessOnLoad(() => { });
            menu.ProcessAlwaysChangeOptionClicked();
            Assert.Equal(MenuSettings.AlwaysChange, new ModelSettingsMenu().GetCurrentSelectedButton());
            menu.ProcesNeverAskOptionClicked();
            Assert.Equal(MenuSettings.NeverAsk, DatabaseSettings.Instance.SelectedMenuSettings);
        }
    }

    /// <summary>014 (WPF tray app): the parts of its jobs that need no WPF type, under Mono.</summary>
    public class ModeSwitcherTests
    {
        private const string Key = "SOFTWARE\\Evritra\\ModeSwitcher";

        [Theory]
        [InlineData(DeviceSensorOrientations.Landscape, OSTabletModes.Off, DockingStates.Docked, false, false, false, ViewModes.Split, ScreenModeViews.Docked)]
        [InlineData(DeviceSensorOrientations.Landscape, OSTabletModes.Off, DockingStates.Undocked, true, false, false, ViewModes.Split, ScreenModeViews.Undocked)]
        [InlineData(DeviceSensorOrientations.Portrait, OSTabletModes.On, DockingStates.Docked, true, false, false, ViewModes.Split, ScreenModeViews.TabletMode)]
        [InlineData(DeviceSensorOrientations.Portrait, OSTabletModes.Off, DockingStates.Undocked, false, true, true, ViewModes.Single, ScreenModeViews.Single)]
        [InlineData(DeviceSensorOrientations.Landscape, OSTabletModes.Off, DockingStates.Undocked, false, false, false, ViewModes.Split, ScreenModeViews.SplitLR)]
        [InlineData(DeviceSensorOrientations.Landscape, OSTabletModes.Off, DockingStates.Undocked, false, true, false, ViewModes.Split, ScreenModeViews.SplitRL)]
        [InlineData(DeviceSensorOrientations.Portrait, OSTabletModes.Off, DockingStates.Undocked, false, false, false, ViewModes.SplitFlipped, ScreenModeViews.SplitFlippedBT)]
        [InlineData(DeviceSensorOrientations.Landscape, OSTabletModes.Off, DockingStates.Undocked, false, true, true, ViewModes.SplitFlipped, ScreenModeViews.ThumbnailFlippedRL)]
        public void ScreenModeDecisionTable(DeviceSensorOrientations orientation, OSTabletModes tablet, DockingStates dock, bool dockChanged,
            bool activeAppInSecondary, bool thumbnail, ViewModes viewMode, ScreenModeViews expected)
        {
            Assert.Equal(expected, DatabaseDisplayModeView.Instance.GetScreenModeView(orientation, tablet, dock, dockChanged, activeAppInSecondary, thumbnail, viewMode));
        }

        [Fact]
        public void FaceDownKeepsTheCurrentViewAndThumbnailChoiceTurnsIntoSplit()
        {
            var view = DatabaseDisplayModeView.Instance;
            view.SetCurrentModeViewDisplay(ScreenModeViews.ThumbnailFlippedRL);
            Assert.Equal(ScreenModeViews.ThumbnailFlippedRL, view.GetScreenModeView(DeviceSensorOrientations.FaceDown, OSTabletModes.Off, DockingStates.Undocked, false, false, false, ViewModes.Split));
            Assert.Equal(ScreenModeViews.ThumbnailLR, view.GetInvertedSplitScreenDisplayMode());
            view.SetDisplayModeViewUponThumbnailSelectedItem();
            Assert.Equal(ScreenModeViews.SplitFlippedRL, view.GetCurrentModeView());
        }

        /// <summary>First start over an older key: the registry and the settings set each other up (in a fresh domain, where they start anew).</summary>
        [Fact]
        public void FirstStartFillsTheMissingSettingsAndResetsTheViewMode()
        {
            var setup = new AppDomainSetup { ApplicationBase = System.IO.Path.GetDirectoryName(typeof(ModeSwitcherTests).Assembly.Location) };
            var domain = AppDomain.CreateDomain("ModeSwitcherFirstStart", null, setup);
            try
            {
                domain.DoCallBack(FirstStart);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        private static void FirstStart()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(Key))
            {
                foreach (var name in key.GetValueNames())
                    key.DeleteValue(name);
                key.SetValue("ModeSwitcherState", 2);
            }
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Windows\CurrentVersion\AutoRotation", false);
            Assert.Equal(ViewModes.Single, DatabaseSettings.Instance.SelectedViewMode);
            Assert.Equal(MenuSettings.AlwaysAsk, DatabaseSettings.Instance.SelectedMenuSettings);
            // Without the OS's rotation setting, rotation counts as enabled.
            Assert.Equal(1, ModeSwitcherRegistry.Instance.GetKeyValue(RegistryType.RotationLockStateWhenKbdUndocked));
        }

        [Fact]
        public void SettingsRoundTripInTheRegistry()
        {
            var settings = DatabaseSettings.Instance;
            settings.SelectedSplitMode = ViewModes.SplitFlipped;
            settings.SelectedMenuSettings = MenuSettings.NeverAsk;
            Assert.Equal(ViewModes.SplitFlipped, settings.SelectedSplitMode);
            Assert.Equal(MenuSettings.NeverAsk, settings.SelectedMenuSettings);

            using (var key = Registry.CurrentUser.OpenSubKey(Key, true))
            {
                key.DeleteValue("ResolutionWidth");
                key.DeleteValue("ResolutionHeight");
            }
            Assert.Equal(1536, ModeSwitcherRegistry.Instance.GetKeyValue(RegistryType.ResolutionWidth));
            Assert.Equal(2048, ModeSwitcherRegistry.Instance.GetKeyValue(RegistryType.ResolutionHeight));
        }

        [Fact]
        public void BinPackerPlacesBoxesWithoutOverlapAndLeavesTheOneThatDoesNotFit()
        {
            var packer = new DsProtoBinPack { rootNode = new DsProtoBinPack.Node { width = 200, height = 200 } };
            for (int i = 1; i <= 3; i++)
                packer._boxes.Add(new DsProtoBinPack.Box { width = 100, height = 100, hwnd = (IntPtr)i });
            packer._boxes.Add(new DsProtoBinPack.Box { width = 150, height = 50, hwnd = (IntPtr)4 });
            packer.Pack();

            var placed = packer._boxes.Select(b => b.position == null ? null : $"{b.position.pos_x},{b.position.pos_y}").ToArray();
            Assert.Equal(new[] { "0,0", "100,0", "0,100", null }, placed);
        }

        [DllImport("DeviceSensorDock.dll")]
        private static extern void SetDeviceDockState(int state);

        [DllImport("DeviceSensorDock.dll")]
        private static extern void SetDeviceMode(int mode);

        [DllImport("DeviceSensorDock.dll")]
        private static extern void RotateDevice();

        [Fact]
        public void SensorThreadsRaiseDockPostureAndOrientationChanges()
        {
            var events = new List<string>();
            EventHandler record = (s, e) => { var a = (SensorEventArgs)e; lock (events) events.Add($"{a.SensorEvent}:{a.EventValue}"); };
            bool Seen(string name) { lock (events) return events.Contains(name); }
            // The device changes back and forth until the sensor thread that listens for it has registered.
            bool Raise(Action back, Action change, string expected) => SpinWait.SpinUntil(() => { back(); change(); return Seen(expected); }, 5000);

            SetDeviceDockState(0);
            SetDeviceMode((int)DeviceModes.Laptop);
            HandleSensorThread.SensorEventHandler += record;
            var sensors = new HandleSensorThread();
            try
            {
                Assert.True(SpinWait.SpinUntil(() => Seen("DockingChanged:0"), 5000));
                Assert.True(Raise(() => SetDeviceMode((int)DeviceModes.Laptop), () => SetDeviceMode((int)DeviceModes.Book), "HingeAngleChanged:4"));
                Assert.True(Raise(() => SetDeviceDockState(0), () => SetDeviceDockState(1), "DockingChanged:1"));
                Assert.True(Raise(() => { }, RotateDevice, "OrientationChanged:0"));

                Thread.Sleep(200);
                sensors.StopSensorThreads();
                SetDeviceMode((int)DeviceModes.Tablet);
                Assert.False(Seen("HingeAngleChanged:2"));
            }
            finally
            {
                HandleSensorThread.SensorEventHandler -= record;
                SetDeviceDockState(0);
            }
        }
    }
}
