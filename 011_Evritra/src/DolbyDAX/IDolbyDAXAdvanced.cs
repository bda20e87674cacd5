/*
 * COM interface declarations for an audio enhancement service, each pinned to a fixed interface
 * GUID that has to match the native side. A manager interface exposes on/off switches, the active
 * profile, EQ levels and the device mode. An endpoint interface lists output endpoints and
 * attached peripherals. An advanced interface registers event and visualization callbacks, and a
 * client implements the event interface to receive change notices.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace DolbyDAX
{
    //Interfaces

    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("81042F98-ED3F-4210-832E-28BB56A98EEB")]
    public interface IDolbyDAXEndpointIntelligence
    {
        /// <summary>
        /// For an IUnknown-based interface, member order fixes the vtable slots, so reordering or
        /// inserting members changes which native method each call reaches.
        /// </summary>
        int EndpointCount { get; }

        void GetEndpointData(int nIndex, out string friendlyName, out uint formFactor, 
            out bool offloaded, out bool defaultDevice);

        int SelectedEndpoint { get; set; }

        int PeripheralCount { get; }

        void GetPeripheralData(Int32 index, out string brand, out string model, out byte[] deviceBitmap);

        void SelectPeripheral(Int32 endpointIndex, Int32 periferalIndex);

        int GetSelectedPeripheral(int endpointIndex);

        /// <summary>
        /// This overload takes its own slot after GetSelectedPeripheral, separate from the
        /// two-argument SelectPeripheral.
        /// </summary>
        void SelectPeripheral(Int32 peripheralIndex);
    }


    /// <summary>
    /// Declared dual, so the interface can be called through its vtable or through IDispatch.
    /// </summary>
    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("07A0A475-115A-46F7-A018-C7FFBBC87E7F")]
    public interface IDolbyDAXManager
    {
        bool Initialize(string userName);

        bool DolbyEnable { get; set; }
        
        Int32 ActiveProfile { get; set; }

        Int32 SurroundVirtualizerEnable { get; set; }

        Int32 DialogEnhancerEnable { get; set; }

        Int32 VolumeLevelerEnable { get; set; }

        Int32 BassEnhancerEnable { get; set; }

        Int32[] GEQLevels { get; set; }

        void ResetGEQ();

        string DAPVersion { get; }

        int DeviceMode { get; }

        int DeviceModeCount { get; }

        string GetDeviceModeName(int index);
    }

    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("F8087644-3078-4BD0-877A-FBDAF19F6560")]
    public interface IDolbyDAXAdvanced
    {
        /// <summary>
        /// The object passed here implements the event interface below, whose methods carry each
        /// setting's new value.
        /// </summary>
        void RegisterCallback(IDolbyDAXEvent callback);

        void UnregisterCallback();
        
        void GetVisualizationData(out float[] gain, out float[] excitation);

        void RegisterVisualizationCallback(IDolbyDAXVisualizationEvent callback);

        void UnregisterVisualizationCallback();

        Int32 GetAPIProcessID();

        void SetClientActive(Int32 clientProcessID);
    };

    /// <summary>
    /// The client implements this interface and the native side calls it, so its methods must keep
    /// this order to stay in their slots.
    /// </summary>
    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("A2408C8E-3EF2-4D51-B09B-4E8FAD3CC6BA")]
    public interface IDolbyDAXEvent
    {
        void OnDolbyEnableChanged(bool newValue);

        void OnActiveProfileChanged(Int32 newValue);

        void OnSurroundVirtualizerEnableChanged(Int32 newValue);

        void OnDialogEnhancerEnableChanged(Int32 newValue);

        void OnVolumeLevelerEnableChanged(Int32 newValue);

        void OnBassEnhancerEnableChanged(Int32 newValue);

        void OnGEQLevelsChanged(Int32[] newValue);

        void OnActiveEndpointChanged(int endpointIndex, bool add);

        void OnDefaultEndpointChanged(int endpointIndex);

        void OnDeviceModeChanged(int newValue);
    }

};
