namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// This class provides the constant strings used while consuming the power profile contract:
    /// contract name, version, command names and data types.
    /// </summary>
    public sealed class ContractConstants
    {
        private static ContractConstants contractConstants;

        public string ContractName { get; private set; }
        public string ContractVersion { get; private set; }
        public string CommandNameGetCapability { get; private set; }
        public string CommandNameGetUSBChargingMode { get; private set; }
        public string CommandNameSetUSBChargingMode { get; private set; }
        public string CommandNameGetPowerPlan { get; private set; }
        public string CommandNameSetPowerPlan { get; private set; }
        public string CommandNameGetAllPowerPlans { get; private set; }
        public string CommandNameGetPowerAgenda { get; private set; }
        public string CommandNameSetPowerAgenda { get; private set; }
        public string CommandNameGetPowerAgendaException { get; private set; }
        public string CommandNameSetPowerAgendaException { get; private set; }
        public string DataTypeCapabilityResponse { get; private set; }
        public string DataTypePowerProfileResponse { get; private set; }
        public string DataTypeAllPowerPlansResponse { get; private set; }
        public string DataTypePowerAgendaResponse { get; private set; }
        public string DataTypePowerAgendaExceptionResponse { get; private set; }

        public static ContractConstants Get
        {
            get
            {
                if (contractConstants == null)
                {
                    contractConstants = new ContractConstants
                    {
                        ContractName = "SystemManagement.PowerProfile",
                        ContractVersion = "1.0.0.0",
                        CommandNameGetCapability = "Get-Capability",
                        CommandNameGetUSBChargingMode = "Get-USBChargingMode",
                        CommandNameSetUSBChargingMode = "Set-USBChargingMode",
                        CommandNameGetPowerPlan = "Get-PowerPlan",
                        CommandNameSetPowerPlan = "Set-PowerPlan",
                        CommandNameGetAllPowerPlans = "Get-AllPowerPlans",
                        CommandNameGetPowerAgenda = "Get-PowerAgenda",
                        CommandNameSetPowerAgenda = "Set-PowerAgenda",
                        CommandNameGetPowerAgendaException = "Get-PowerAgendaException",
                        CommandNameSetPowerAgendaException = "Set-PowerAgendaException",
                        DataTypeCapabilityResponse = "CapabilityResponse",
                        DataTypePowerProfileResponse = "PowerProfileResponse",
                        DataTypeAllPowerPlansResponse = "AllPowerPlansResponse",
                        DataTypePowerAgendaResponse = "AllPowerAgendaResponse",
                        DataTypePowerAgendaExceptionResponse = "PowerAgendaExceptionResponse",
                    };
                }
                return contractConstants;
            }
        }
    }
}
