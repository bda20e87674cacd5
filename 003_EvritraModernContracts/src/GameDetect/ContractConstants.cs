namespace Evritra.Modern.Contracts.GameDetect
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
                        ContractName = @"Gaming.GameDetect",
                        ContractVersion = @"1.0.0.0",
                        CommandNameGetCapability = @"Get-Capability",
                        CommandNameGetRunningGamelist = @"Get-RunningGamelist",
                        CommandNameSetGameDetectState = @"Set-GameDetectState",
                        CommandNameDoReloadGamelist = @"Do-ReloadGamelist",         
                        DataTypeGetRunningGamelistResponse = @"GetRunningGamelistResponse",   
                        KeyDidsuccess = @"Didsuccess",  
                        KeyEnableMonitor = @"EnableMonitor",  
                        KeyMonitorFlag = @"MonitorFlag",  
                        KeyProcessId = @"processid",  
                        KeyAppName = @"AppName",  
                        KeyAppPath = @"AppPath",  
                        KeyInstallPath = @"InstallPath",  
                        Keygamesize = @"gamesize",  
                        Keymemoryused = @"memoryused",  
                        Keycpuload = @"cpuload",  
                        Keygpuload = @"gpuload",  
                        Keygpumemoryused = @"gpumemoryused",  
                        KeylistType = @"listType",  
                        Keygameitem = @"gameitem",  
                    };
                }

                return _contractConstants;
            }
        }

        /// <summary>
        /// Get the command name as string.
        /// </summary>
        public string CommandNameDoReloadGamelist { get; private set; }
        
        /// <summary>
        /// Get the command name as string.
        /// </summary>
        public string CommandNameGetCapability { get; private set; }
        
        /// <summary>
        /// Get the command name as string.
        /// </summary>
        public string CommandNameGetRunningGamelist { get; private set; }
        
        /// <summary>
        /// Get the command name as string.
        /// </summary>
        public string CommandNameSetGameDetectState { get; private set; }
        
        /// <summary>
        /// Gets the name on the contract.
        /// </summary>
        public string ContractName { get; private set; }
        
        /// <summary>
        /// Gets the version of the contract.
        /// </summary>
        public string ContractVersion { get; private set; }
        
        /// <summary>
        /// Get the data type as string.
        /// </summary>
        public string DataTypeGetRunningGamelistResponse { get; private set; }
        
        /// <summary>
        /// Get key name.  
        /// </summary>
        public string KeyAppName { get; private set; }
        /// <summary>
        /// Get key name.  
        /// </summary>
        public string KeyAppPath { get; private set; }
        /// <summary>
        /// Get key name.  
        /// </summary>
        public string Keycpuload { get; private set; }
        /// <summary>
        /// Get key name.  
        /// </summary>
        public string KeyDidsuccess { get; private set; }
        /// <summary>
        /// Get key name.  
        /// </summary>
        public string KeyEnableMonitor { get; private set; }
        /// <summary>
        /// Get key name.  
        /// </summary>
        public string Keygameitem { get; private set; }
        /// <summary>
        /// Get key name.  
        /// </summary>
        public string Keygamesize { get; private set; }
        /// <summary>
        /// Get key name.  
        /// </summary>
        public string Keygpuload { get; private set; }
        /// <summary>
        /// Get key name.  
        /// </summary>
        public string Keygpumemoryused { get; private set; }
        /// <summary>
        /// Get key name.  
        /// </summary>
        public string KeyInstallPath { get; private set; }
        /// <summary>
        /// Get key name.  
        /// </summary>
        public string KeylistType { get; private set; }
        /// <summary>
        /// Get key name.  
        /// </summary>
        public string Keymemoryused { get; private set; }
        /// <summary>
        /// Get key name.  
        /// </summary>
        public string KeyMonitorFlag { get; private set; }
        /// <summary>
        /// Get key name.  
        /// </summary>
        public string KeyProcessId { get; private set; }
    }
}
