namespace Evritra.Modern.Contracts.DolbySet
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
                        ContractName = @"Gaming.Dolby",
                        ContractVersion = @"1.0.0.0",
                        CommandNameGetCapability = @"Get-Capability",

                        CommandNameGetDolbyAppLocation = @"Get-DolbyAppLocation",  
                        DataTypeDolbyAppLocationResponse = @"GeDolbyAppLocationResponse",  
                        
                        CommandNameSetDolbyStatus = @"Set-DolbyStatus",  
                        CommandNameGetDolbyStatus = @"Get-DolbyStatus",  
                        DataTypeDolbyStatusInformation = @"DolbyStatusInformation",  
                        KeyDidsuccess = @"Didsuccess",          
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
        /// Get the command name as string.
        /// </summary>
        public string CommandNameGetDolbyAppLocation { get; private set; }
        
        /// <summary>
        /// Get the data type as string.
        /// </summary>
        public string DataTypeDolbyAppLocationResponse { get; private set; }
        
        /// <summary>
        /// Get the command name as string.
        /// </summary>
        public string CommandNameSetDolbyStatus { get; private set; }
        
        /// <summary>
        /// Get the command name as string.
        /// </summary>
        public string CommandNameGetDolbyStatus { get; private set; }
        
        /// <summary>
        /// Get the data type as string.
        /// </summary>
        public string DataTypeDolbyStatusInformation { get; private set; }
        
        /// <summary>
        /// Get key name.  
        /// </summary>
        public string KeyDidsuccess { get; private set; }

        
    }
}
