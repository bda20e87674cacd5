namespace Evritra.Modern.Contracts.FanCooling
{
    /// <summary>
    /// This class provides the constant string that can be used while consuming the respective contract.
    /// This includes all string information required to identfy and consume a respective contract,
    /// Example Contract name, version, command, data type, keys and values
    /// </summary>
    public sealed class ContractConstants
    {
        /// <summary>
        /// Stores the singleton instance of the ContractConstants class.
        /// </summary>
        private static ContractConstants _contractConstants = null;

        /// <summary>
        /// Gets the singliton instance of the ContractConstants class.
        /// This property guarantees, a valid instance of the ContractConstants
        /// to the caller all the time. The instance of this class is create on the first call 
        /// and kept in memory for 
        /// further calls to this property.
        /// </summary>
        public static ContractConstants Get
        {
            get
            {
                if (null == _contractConstants)
                {
                    _contractConstants = new ContractConstants()
                    {
                        ContractName = @"Gaming.FanCooling",
                        ContractVersion = @"1.0.0.0",
                        CommandNameGetCapability = @"Get-Capability",
                        DataTypeSmartFanInfo = @"SmartFanInfo",  
                        CommandNameGetFanSpeed = @"Get-FanSpeed",
                        DataTypeFanspeedResponse = @"FanspeedResponse",  
                        
                        CommandNameThermalRealModeEvent = @"Reg-ThermalModeRealStatusEvent",  
                        CommandNameSmartFanModeEvent = @"Reg-SmartFanModeEvent",  
                        
                        CommandNameSetSmartFanMode = @"Set-SmartFanMode",  
                        CommandNameGetSmartFanMode = @"Get-SmartFanMode",  
                        CommandNameGetRealStatus = @"Get-RealStatus",  
                        KeyDidsuccess = @"Didsuccess",  
                        KeyCount = @"count",  
                        Keyfan1speedvalue = @"fan1speedvalue",  
                        Keyfan2speedvalue = @"fan2speedvalue",  
                        Keyfanmaxspeedvalue = @"fanmaxspeedvalue",

                        CmdNameSetPerformanceOCSwitch = @"Set-PerformanceOCSwitch",
                        CmdNameGetPerformanceOCSwitch = @"Get-PerformanceOCSwitch",
                        DataTypePerformanceOCSwitch = @"PerformanceOCSwitch",

                        CmdNameSetThermalModeAutoSwitch = @"Set-ThermalModeAutoSwitch",
                        CmdNameGetThermalModeAutoSwitch = @"Get-ThermalModeAutoSwitch",
                        DataTypeThermalModeAutoSwitch = @"ThermalModeAutoSwitch",

                        CmdNameSetIntelligenceAutoSwitch = @"Set-IntelligenceAutoSwitch",
                        CmdNameGetIntelligenceAutoSwitch = @"Get-IntelligenceAutoSwitch",
                        DataTypeIntelligenceAutoSwitch = @"IntelligenceAutoSwitch"
                    };
                }

                return _contractConstants;
            }
        }

        /// <summary>
        /// Gets the name on the contract.
        /// </summary>
        public string ContractName { get; private set; }
        
        /// <summary>
        /// Gets the version of the contract.
        /// </summary>
        public string ContractVersion { get; private set; }
        
        /// <summary>
        /// Get the command name as string.
        /// </summary>
        public string CommandNameGetCapability { get; private set; }
        
        /// <summary>
        /// Get the data type as string.
        /// </summary>
        public string DataTypeSmartFanInfo { get; private set; }
        
        /// <summary>
        /// Get the command name as string.
        /// </summary>
        public string CommandNameThermalRealModeEvent { get; private set; }
        
        /// <summary>
        /// Get the command name as string.
        /// </summary>
        public string CommandNameSmartFanModeEvent { get; private set; }
        
        /// <summary>
        /// Get the command name as string.
        /// </summary>
        public string CommandNameSetSmartFanMode { get; private set; }
        
        /// <summary>
        /// Get the command name as string.
        /// </summary>
        public string CommandNameGetSmartFanMode { get; private set; }
        
        /// <summary>
        /// Get the command name as string.
        /// </summary>
        public string CommandNameGetRealStatus { get; private set; }
        
        /// <summary>
        /// Get key name.
        /// </summary>
        public string KeyDidsuccess { get; private set; }
        
        /// <summary>
        /// Get the command name as string.
        /// </summary>
        public string CommandNameGetFanSpeed { get; set; }
        
        /// <summary>
        /// Get the data type as string.
        /// </summary>
        public string DataTypeFanspeedResponse { get; set; }
        
        /// <summary>
        /// Get key name.  
        /// </summary>
        public string KeyCount { get; set; }
        
        /// <summary>
        /// Get key name.  
        /// </summary>
        public string Keyfan1speedvalue { get; set; }
        
        /// <summary>
        /// Get key name.  
        /// </summary>
        public string Keyfan2speedvalue { get; set; }
        
        /// <summary>
        /// Get key name.  
        /// </summary>
        public string Keyfanmaxspeedvalue { get; set; }

        /// <summary>
        /// Set-PerformanceOCSwitch
        /// </summary>
        public string CmdNameSetPerformanceOCSwitch { get; private set; }

        /// <summary>
        /// Get-PerformanceOCSwitch
        /// </summary>
        public string CmdNameGetPerformanceOCSwitch { get; private set; }

        public string CmdNameSetThermalModeAutoSwitch { get; private set; }

        public string CmdNameGetThermalModeAutoSwitch { get; private set; }

        public string DataTypePerformanceOCSwitch { get; set; }

        public string DataTypeThermalModeAutoSwitch { get; set; }

        public string CmdNameSetIntelligenceAutoSwitch { get; private set; }

        public string CmdNameGetIntelligenceAutoSwitch { get; private set; }

        public string DataTypeIntelligenceAutoSwitch { get; set; }


    }
}
