/*
 * Provides one shared, lazily built set of the contract's name, version, command names and data
 * type names. Every property has a private setter and is filled only by the object initializer
 * inside Get, so callers can read the values but cannot change them.
 */
namespace Evritra.Modern.Contracts.PointingDevice
{
    public sealed class ContractConstants
    {
        /// <summary>
        /// Cache that stays null until the first read of Get.
        /// </summary>
        private static ContractConstants contractConstants;

        public string ContractName { get; private set; }
        public string ContractVersion { get; private set; }
        public string CommandNameGetCapability { get; private set; }
        public string CommandNameGetTouchPad { get; private set; }
        public string CommandNameGetTouchPadOnSystemChange { get; private set; }
        public string CommandNameGetTouchPadSettings { get; private set; }
        public string CommandNameGetTouchPadSettingsOnSystemChange { get; private set; }
        public string CommandNameSetTouchPadSettings { get; private set; }
        /// <summary>
        /// These data type names equal the XmlRoot names of the response and request classes, for
        /// example PointingDeviceRequest.
        /// </summary>
        public string DataTypeCapabilityResponse { get; private set; }
        public string DataTypePointingDeviceRequest { get; private set; }
        public string DataTypePointingDeviceResponse { get; private set; }

        public static ContractConstants Get
        {
            get
            {
                // Reads the field into a local once, so the null check and the return use the same
                // reference. Two first calls that run at the same time can each build an instance.
                // Both instances hold identical values, and the later store replaces the earlier
                // one in the field.
                ContractConstants _Contract = contractConstants;
                if (_Contract == null)
                {
                    _Contract = new ContractConstants
                    {
                        ContractName = "SystemManagement.PointingDevice",
                        ContractVersion = "1.0.0.0",
                        CommandNameGetCapability = "Get-Capability",
                        CommandNameGetTouchPad = "Get-TouchPad",
                        CommandNameGetTouchPadOnSystemChange = "Get-TouchPadOnSystemChange",
                        CommandNameGetTouchPadSettings = "Get-TouchPadSettings",
                        CommandNameGetTouchPadSettingsOnSystemChange = "Get-TouchPadSettingsOnSystemChange",
                        CommandNameSetTouchPadSettings = "Set-TouchPadSettings",
                        DataTypeCapabilityResponse = "CapabilityResponse",
                        DataTypePointingDeviceRequest = "PointingDeviceRequest",
                        DataTypePointingDeviceResponse = "PointingDeviceResponse",
                    };
                    contractConstants = _Contract; 
                }
                return _Contract;                
            }
        }
    }
}
