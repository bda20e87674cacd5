namespace VisionProtectionContract
{
    /// <summary>
    /// Names of the eye-care contract: the contract, its commands and data type, and the Setting keys
    /// (colour temperature, eye mode and the sunset-to-sunrise schedule). Read them through
    /// CTempContractConstants.Get.
    /// </summary>
    public sealed class CTempContractConstants
    {
        private static CTempContractConstants _contractConstants;

        public static CTempContractConstants Get
        {
            get
            {
                if (_contractConstants == null)
                {
                    _contractConstants = new CTempContractConstants
                    {
                        ContractName = "SystemManagement.VisionProtection",
                        ContractVersion = "1.0.0.0",
                        CommandNameGetSettings = "Get-EyeCareSettings",
                        CommandNameSetSettings = "Set-EyeCareSettings",
                        CommandNameReset = "Reset-EyeCareSettings",
                        CommandNameGetLocationPermission = "Get-LocationPermission",
                        DataTypeSettingList = "SettingList",

                        VarEyeModeState = "EyeModeState",
                        VarMyScheduleState = "MyScheduleState",
                        VarInSchedule = "InSchedule",
                        VarSunsetTime = "SunsetTime",
                        VarSunriseTime = "SunriseTime",
                        VarColorTemperature = "ColorTemperature",
                        VarIsReset = "IsReset",
                        VarErrorCode = "ErrorCode",
                        VarLocationSystem = "LocationSystem",
                        VarLocationUser = "LocationUser",
                        VarLocationCompanion = "LocationCompanion",
                        VarLocationCompanionBeta = "LocationCompanionBeta",
                    };
                }
                return _contractConstants;
            }
        }

        public string ContractName { get; private set; }
        public string ContractVersion { get; private set; }
        public string CommandNameGetSettings { get; private set; }
        public string CommandNameSetSettings { get; private set; }
        public string CommandNameReset { get; private set; }
        public string CommandNameGetLocationPermission { get; private set; }
        public string DataTypeSettingList { get; private set; }

        public string VarEyeModeState { get; private set; }
        public string VarMyScheduleState { get; private set; }
        public string VarInSchedule { get; private set; }
        public string VarSunsetTime { get; private set; }
        public string VarSunriseTime { get; private set; }
        public string VarColorTemperature { get; private set; }
        public string VarIsReset { get; private set; }
        public string VarErrorCode { get; private set; }
        public string VarLocationSystem { get; private set; }
        public string VarLocationUser { get; private set; }
        public string VarLocationCompanion { get; private set; }
        public string VarLocationCompanionBeta { get; private set; }
    }
}
