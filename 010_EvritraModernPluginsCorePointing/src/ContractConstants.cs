/*
 * Supplies one shared object whose read-only string properties name every command the host and
 * plugin exchange, along with the contract name and version, the three XML data type names and a
 * file name. Callers read the values through ContractConstants.Get, for example
 * ContractConstants.Get.CommandNameSetTouchpadSpeed. Every setter is private, so values are
 * assigned only in the object initializer inside the Get getter. An instance made with the
 * implicit public constructor has every property null. The command strings follow no single
 * pattern (Get-TouchPad-Speed but Get-TrackpointSpeed, Get-Trackpoint-LargeZone but
 * Set-TrackpointLargeZone), so take them from these properties rather than building them by hand.
 */
namespace Evritra.Modern.Plugins.Core.PointingDeviceContracts
{
    /// <summary>
    /// Pointing Device Contract Constants
    /// </summary>
    public sealed class ContractConstants
    {
        /// <summary>
        /// Contract Constants instance
        /// </summary>
        private static ContractConstants _contractConstants;

        /// <summary>
        /// Constant values property.
        /// </summary>
        public static ContractConstants Get
        {
            // Builds the shared instance on the first access and returns the same reference on
            // every later access, so all callers compare commands against the same values.
            get
            {
                // A null field means no access has happened yet. No code in this class resets the
                // field once it is assigned, so construction runs only on that first pass.
                if (_contractConstants == null)
                {
                    // The object initializer runs inside the class, which is what lets it assign
                    // the private setters. Any property added to the class must also be listed
                    // here, or it stays null for every caller. Changing a string here changes the
                    // command text this contract defines, so it must still match the name the
                    // other side expects.
                    _contractConstants = new ContractConstants
                    {
                        CommandNameGetCapability = "Get-Capability",
                        CommandNameGetTouchpadSettings = "Get-TouchPadSettings",
                        CommandNameSetTouchpadSettings = "Set-TouchPadSettings",
                        CommandNameGetTrackPointSettings = "Get-TrackpointSettings",
                        CommandNameSetTrackPointSettings = "Set-TrackpointSettings",
                        CommandNameGetAllPointingDeviceProperties = "Get-AllPointingDeviceProperties",
                        // 2014-04-27 added for Host Refactor
                        ContractName = "SystemManagement.PointingDevice",
                        ContractVersion = "1.0.0.0",

                        // added for host asynchronous implementation
                        CommandNameGetDriverVersion = "Get-DriverVersion",
                        CommandNameCanUseTouchpad = "Can-UseTouchPad",
                        CommandNameIsSystem5BCP = "Is-System5BCP",
                        CommandNameIsSystem3Plus2BCP = "Is-System3Plus2BCP",
                        CommandNameIs2BCP = "Is-Sysem2BCP",
                        CommandNameGetTouchpad = "Get-TouchPad",
                        CommandNameSetTouchpad = "Set-TouchPad",
                        CommandNameGetTouchpadSpeed = "Get-TouchPad-Speed",
                        CommandNameSetTouchpadSpeed = "Set-TouchPad-Speed",
                        CommandNameGetTouchpadMaxSpeed = "Get-TouchPad-MaxSpeed",
                        CommandNameGetTouchpadMinSpeed = "Get-TouchPad-MinSpeed",
                        CommandNameGetTouchpadBIOSStatus = "Get-TouchPad-BIOSStatus",
                        CommandNameGetTopButton = "Get-TopButton",
                        CommandNameSetTopButton = "Set-TopButton",
                        CommandNameGetBottomButton = "Get-BottomButton",
                        CommandNameSetBottomButton = "Set-BottomButton",
                        CommandNameGetTouchpadLargeZone = "Get-TouchPadLargeZone",
                        CommandNameSetTouchpadLargeZone = "Set-TouchPadLargeZone",
                        CommandNameGetTrackPoint = "Get-Trackpoint",
                        CommandNameSetTrackPoint = "Set-Trackpoint",
                        CommandNameGetTrackPointSpeed = "Get-TrackpointSpeed",
                        CommandNameSetTrackPointSpeed = "Set-TrackpointSpeed",
                        CommandNameGetTrackPointMaxSpeed = "Get-TrackpointMaxSpeed",
                        CommandNameGetTrackPointMinSpeed = "Get-TrackpointMinSpeed",
                        CommandNameGetTrackPointBIOSStatus = "Get-TrackpointBIOSStatus",
                        CommandNameGetMiddleButton = "Get-MiddleButton",
                        CommandNameSetMiddleButton = "Set-MiddleButton",
                        CommandNameGetMiddleButtonAction = "Get-MiddleButton-Action",
                        CommandNameSetMiddleButtonAction = "Set-MiddleButton-Action",
                        CommandNameGetTrackPointLargeZone = "Get-Trackpoint-LargeZone",
                        CommandNameSetTrackPointLargeZone = "Set-TrackpointLargeZone",
                        CommandNameGetFullMode = "Get-FullMode",
                        CommandNameSetFullMode = "Set-FullMode",
                        CommandNameGetClassicMode = "Get-ClassicMode",
                        CommandNameSetClassicMode = "Set-ClassicMode",
                        CommandNameGetReverseClickZone = "Get-ReverseClickZone",
                        CommandNameSetReverseClickZone = "Set-ReverseClickZone",
                        CommandNameResetToDefault = "Reset-To-Default",
                        CommandNameLaunchAdvancedSettings = "Launch-Advanced-Settings",
                        CommandNameLaunchMouseProperties = "Launch-Mouse-Properties",
                        CommandNameLaunchPenAndTouchProperties = "Launch-PenAndTouch-Properties",

                        CommandNameGetTouchPadOnSystemChange = "Get-TouchPadOnSystemChange",
                        CommandNameGetTouchPadSettingsOnSystemChange = "Get-TouchPadSettingsOnSystemChange",

                        DataTypePointingDevice = "PointingDevice",
                        DataTypePointingDeviceRequest = "PointingDeviceRequest",
                        DataTypePointingDeviceResponse = "PointingDeviceResponse",
                        FileNameMachineInformation = "PointingDevice.xml",
                    };
                }
                // Returns the cached instance. No member of this class writes the properties after
                // the initializer, so every later call sees the same values.
                return _contractConstants;
            }
        }

        /// <summary>
        /// Command name of Get Capability
        /// </summary>
        public string CommandNameGetCapability { get; private set; }

        /// <summary>
        /// Command name of Get Touchpad Settings
        /// </summary>
        public string CommandNameGetTouchpadSettings { get; private set; }

        /// <summary>
        /// Command name of Set Touchpad Settings
        /// </summary>
        public string CommandNameSetTouchpadSettings { get; private set; }

        /// <summary>
        /// Command name of Get Track Point Settings
        /// </summary>
        public string CommandNameGetTrackPointSettings { get; private set; }

        /// <summary>
        /// Command name of Set Track Point Settings
        /// </summary>
        public string CommandNameSetTrackPointSettings { get; private set; }

        /// <summary>
        /// Command name of Get All Pointing Device Properties
        /// </summary>
        public string CommandNameGetAllPointingDeviceProperties { get; private set; }

        /// <summary>
        /// Command name to get TouchPad setting on System Change event notified by IRS
        /// </summary>
        public string CommandNameGetTouchPadOnSystemChange { get; private set; }

        /// <summary>
        /// Command name to get all TouchPad settings on System Change event notifed by IRS
        /// </summary>
        public string CommandNameGetTouchPadSettingsOnSystemChange { get; private set; }

        // 2014-04-27 added for Host Refactor
        /// <summary>
        /// Gets the name of the contract.
        /// </summary>
        /// <value>The name of the contract.</value>
        public string ContractName { get; private set; }

        /// <summary>
        /// Gets the contract version.
        /// </summary>
        /// <value>The contract version.</value>
        public string ContractVersion { get; private set; }


        // added for host asynchronous implementation-start
        /// <summary>
        /// Gets the command name get driver version.
        /// </summary>        
        /// <value>The command name get driver version.</value>
        public string CommandNameGetDriverVersion { get; private set; }

        /// <summary>
        /// Gets the command name to check whether use touchpad.
        /// </summary>
        /// <value>The command name can use touchpad.</value>
        public string CommandNameCanUseTouchpad { get; private set; }

        /// <summary>
        /// Gets the command name is system5 BCP.
        /// </summary>
        /// <value>The command name is system5 BCP.</value>
        public string CommandNameIsSystem5BCP { get; private set; }

        /// <summary>
        /// Gets the command name is system3 plus2 BCP.
        /// </summary>
        /// <value>The command name is system3 plus2 BCP.</value>
        public string CommandNameIsSystem3Plus2BCP { get; private set; }

        /// <summary>
        /// Gets the command name is 2BCP.
        /// </summary>        
        /// <value>The command name is 2BCP.</value>
        public string CommandNameIs2BCP { get; private set; }

        /// <summary>
        /// Gets the command name get touchpad.
        /// </summary>      
        /// <value>The command name get touchpad.</value>
        public string CommandNameGetTouchpad { get; private set; }

        /// <summary>
        /// Gets the command name set touchpad.
        /// </summary> 
        /// <value>The command name set touchpad.</value>
        public string CommandNameSetTouchpad { get; private set; }

        /// <summary>
        /// Gets the command name get touchpad speed.
        /// </summary>
        /// <value>The command name get touchpad speed.</value>
        public string CommandNameGetTouchpadSpeed { get; private set; }

        /// <summary>
        /// Gets the command name set touchpad speed.
        /// </summary>
        /// <value>The command name set touchpad speed.</value>
        public string CommandNameSetTouchpadSpeed { get; private set; }

        /// <summary>
        /// Gets the command name get touchpad max speed.
        /// </summary>       
        /// <value>The command name get touchpad max speed.</value>
        public string CommandNameGetTouchpadMaxSpeed { get; private set; }

        /// <summary>
        /// Gets the command name get touchpad min speed.
        /// </summary>        
        /// <value>The command name get touchpad min speed.</value>
        public string CommandNameGetTouchpadMinSpeed { get; private set; }

        /// <summary>
        /// Gets the command name get touchpad BIOS status.
        /// </summary>
        /// <value>The command name get touchpad BIOS status.</value>
        public string CommandNameGetTouchpadBIOSStatus { get; private set; }

        /// <summary>
        /// Gets the command name get top button.
        /// </summary>        
        /// <value>The command name get top button.</value>
        public string CommandNameGetTopButton { get; private set; }

        /// <summary>
        /// Gets the command name set top button.
        /// </summary>        
        /// <value>The command name set top button.</value>
        public string CommandNameSetTopButton { get; private set; }

        /// <summary>
        /// Gets the command name get bottom button.
        /// </summary>      
        /// <value>The command name get bottom button.</value>
        public string CommandNameGetBottomButton { get; private set; }

        /// <summary>
        /// Gets the command name set bottom button.
        /// </summary>      
        /// <value>The command name set bottom button.</value>
        public string CommandNameSetBottomButton { get; private set; }

        /// <summary>
        /// Gets the command name get touchpad large zone.
        /// </summary>  
        /// <value>The command name get touchpad large zone.</value>
        public string CommandNameGetTouchpadLargeZone { get; private set; }

        /// <summary>
        /// Gets the command name set touchpad large zone.
        /// </summary>        
        /// <value>The command name set touchpad large zone.</value>
        public string CommandNameSetTouchpadLargeZone { get; private set; }

        /// <summary>
        /// Gets the command name get trackpoint.
        /// </summary>       
        /// <value>The command name get trackpoint.</value>
        public string CommandNameGetTrackPoint { get; private set; }

        /// <summary>
        /// Gets the command name set trackpoint.
        /// </summary>        
        /// <value>The command name set trackpoint.</value>
        public string CommandNameSetTrackPoint { get; private set; }

        /// <summary>
        /// Gets the command name get trackpoint speed.
        /// </summary>
        /// <value>The command name get trackpoint speed.</value>
        public string CommandNameGetTrackPointSpeed { get; private set; }

        /// <summary>
        /// Gets the command name set trackpoint speed.
        /// </summary>      
        /// <value>The command name set trackpoint speed.</value>
        public string CommandNameSetTrackPointSpeed { get; private set; }

        /// <summary>
        /// Gets the command name get trackpoint max speed.
        /// </summary>       
        /// <value>The command name get trackpoint max speed.</value>
        public string CommandNameGetTrackPointMaxSpeed { get; private set; }

        /// <summary>
        /// Gets the command name get trackpoint min speed.
        /// </summary>        
        /// <value>The command name get trackpoint min speed.</value>
        public string CommandNameGetTrackPointMinSpeed { get; private set; }

        /// <summary>
        /// Gets the command name get trackpoint BIOS status.
        /// </summary>        
        /// <value>The command name get trackpoint BIOS status.</value>
        public string CommandNameGetTrackPointBIOSStatus { get; private set; }

        /// <summary>
        /// Gets the command name get middle button.
        /// </summary>        
        /// <value>The command name get middle button.</value>
        public string CommandNameGetMiddleButton { get; private set; }

        /// <summary>
        /// Gets the command name set middle button.
        /// </summary>      
        /// <value>The command name set middle button.</value>
        public string CommandNameSetMiddleButton { get; private set; }

        /// <summary>
        /// Gets the command name get middle button action.
        /// </summary>      
        /// <value>The command name get middle button action.</value>
        public string CommandNameGetMiddleButtonAction { get; private set; }

        /// <summary>
        /// Gets the command name set middle button action.
        /// </summary>       
        /// <value>The command name set middle button action.</value>
        public string CommandNameSetMiddleButtonAction { get; private set; }

        /// <summary>
        /// Gets the command name get track point large zone.
        /// </summary>        
        /// <value>The command name get track point large zone.</value>
        public string CommandNameGetTrackPointLargeZone { get; private set; }

        /// <summary>
        /// Gets the command name set track point large zone.
        /// </summary>        
        /// <value>The command name set track point large zone.</value>
        public string CommandNameSetTrackPointLargeZone { get; private set; }

        /// <summary>
        /// Gets the command name get full mode.
        /// </summary>        
        /// <value>The command name get full mode.</value>
        public string CommandNameGetFullMode { get; private set; }

        /// <summary>
        /// Gets the command name set full mode.
        /// </summary>       
        /// <value>The command name set full mode.</value>
        public string CommandNameSetFullMode { get; private set; }

        /// <summary>
        /// Gets the command name get classic mode.
        /// </summary>        
        /// <value>The command name get classic mode.</value>
        public string CommandNameGetClassicMode { get; private set; }

        /// <summary>
        /// Gets the command name set classic mode.
        /// </summary>        
        /// <value>The command name set classic mode.</value>
        public string CommandNameSetClassicMode { get; private set; }

        /// <summary>
        /// Gets the command name get reverse click zone.
        /// </summary>       
        /// <value>The command name get reverse click zone.</value>
        public string CommandNameGetReverseClickZone { get; private set; }

        /// <summary>
        /// Gets the command name set reverse click zone.
        /// </summary>        
        /// <value>The command name set reverse click zone.</value>
        public string CommandNameSetReverseClickZone { get; private set; }

        /// <summary>
        /// Gets the command name reset to default.
        /// </summary>        
        /// <value>The command name reset to default.</value>
        public string CommandNameResetToDefault { get; private set; }

        /// <summary>
        /// Gets the command name launch advanced settings.
        /// </summary>        
        /// <value>The command name launch advanced settings.</value>
        public string CommandNameLaunchAdvancedSettings { get; private set; }

        /// <summary>
        /// Gets the command name launch mouse properties.
        /// </summary>        
        /// <value>The command name launch mouse properties.</value>
        public string CommandNameLaunchMouseProperties { get; private set; }

        /// <summary>
        /// Gets the command name launch pen and touch properties.
        /// </summary>        
        /// <value>The command name launch pen and touch properties.</value>
        public string CommandNameLaunchPenAndTouchProperties { get; private set; }

        /// <summary>
        /// Gets the type of the data pointing device.
        /// </summary>        
        /// <value>The type of the data pointing device.</value>
        public string DataTypePointingDevice { get; private set; }

        /// <summary>
        /// Gets the type of the data pointing device request.
        /// </summary>        
        /// <value>The type of the data pointing device request.</value>
        public string DataTypePointingDeviceRequest { get; private set; }

        /// <summary>
        /// Gets the type of the data pointing device response.
        /// </summary>        
        /// <value>The type of the data pointing device response.</value>
        public string DataTypePointingDeviceResponse { get; private set; }

        /// <summary>
        /// Gets the name of the file machine information.
        /// </summary>        
        /// <value>The name of the file machine information.</value>
        public string FileNameMachineInformation { get; private set; }
        // added for host asynchronous implementation-end
    }
}
