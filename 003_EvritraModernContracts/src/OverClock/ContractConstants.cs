namespace Evritra.Modern.Contracts.OverClock
{
    using System;

    /// <summary>
    /// Contract constants
    /// </summary>
    public sealed class ContractConstants
    {
        /// <summary>
        /// _contractConstants
        /// </summary>
        private static ContractConstants _contractConstants;

        /// <summary>
        /// Gets the present instance.
        /// </summary>
        public static ContractConstants Get
        {
            get
            {
                if (_contractConstants == null)
                {
                    _contractConstants = new ContractConstants
                    {
                        // Name of this Contract.
                        ContractName = "Gaming.OverClock",

                        // Version of this Contract.
                        ContractVersion = "1.0.0.0",

                        // Command name of capability Get
                        CommandNameGetCapability = "Get-Capability",

                        // Command name of OC Set
                        CommandNameSetOCStatus = "Set-OCStatus",

                        // Command name of OC Get
                        CommandNameGetOCStatus = "Get-OCStatus",

                        // Command name of temp Get
                        CommandNameGetCPUGPUTemp = "Get-CPUGPUTemp",

                        // Command name of getting memory info
                        CommandNameGetMemInfo = "Get-MemInfo",

                        // Command name of setting memory OC status
                        CommandNameSetMemOCStatus = "Set-MemOCStatus",

                        // Command name of getting memory OC status
                        CommandNameGetMemOCStatus = "Get-MemOCStatus",

                        // Command name of event register
                        CommandNameRegOCChangeEvent = "Reg-OCStatusEvent",

                        // Command name of Auto Status
                        CommandNameSetAutoStatus = "Set-AutoStatus",
                        CommandNameGetAutoStatus = "Get-AutoStatus",

                        // Command name of set session parameter config
                        CommandNameSetOverClockParameters = "Set-OverClockParameters",

                        // Command name for read session parameter config
                        CommandNameGetOverClockParameters = "Get-OverClockParameters",

                        // Command name of Xtu Service Active status
                        CommandNameGetXtuServiceStatus = "Get-XtuServiceStatus",

                        // Data type of xtu service status response
                        DataTypeOverClockXtuServiceStatus = "OverClockXtuServiceResponse",

                        // Data type of fanspeed response
                        DataTypeOverClockFanspeedResponse = "OverClockFanspeedResponse",

                        // Data type of OC status set
                        DataTypeOverClockSetStatus = "OverClockSetStatus",

                        // Data type of temp response
                        DataTypeOverClockTempInfoResponse = "OverClockTempInfoResponse",

                        // Data type of memory info response
                        DataTypeOverClockMemoryInfoResponse = "OverClockMemoryInfoResponse",

                        // Data type of memory OC status
                        DataTypeOverClockMemoryOCStatus = "OverClockMemoryOCStatus",

                        // Data type of session parameter item
                        DataTypeOverClockParamterItem = "OverClockParameterItem",

                        // Data type of session parameter list
                        DataTypeOverClockParamterList = "OverClockParameterList",

                        // Key of Result of OC switch
                        KeyDidsuccess = "Didsuccess",

                        // Key of OC mode
                        KeyOCMode = "OCMode",

                        // Key of OC status of CPU
                        KeyCPUOCState = "CPUOCState",

                        // Key of OC status of GPU
                        KeyGPUOCState = "GPUOCState",

                        // Key of Max Freq of CPU
                        KeyCPUMaxFrequency = "CPUMaxFrequency",

                        // Key of Max OC Freq of CPU
                        KeyCPUOCMaxFrequency = "CPUOCMaxFrequency",

                        // Key of Max TDP of GPU
                        KeyGPUMaxTDP = "GPUMaxTDP",

                        // Key of Max OC TDP of GPU
                        KeyGPUOCMaxTDP = "GPUOCMaxTDP",

                        // Key of Reason
                        KeyReason = "Reason",

                        // Key of OC type of GPU
                        KeyGPUOCType = "GPUOCType",

                        // Key of Max mem clock of GPU
                        KeyGPUMaxMemclock = "GPUMaxMemclock",

                        // Key of Max OC mem clock of GPU
                        KeyGPUOCMaxMemclock = "GPUOCMaxMemclock",

                        // Key of Count
                        KeyCount = "count",

                        // Key of CPU fan speed
                        Keyfan1speedvalue = "fan1speedvalue",

                        // Key of GPU fan speed
                        Keyfan2speedvalue = "fan2speedvalue",

                        // Key of Max fan speed
                        Keyfanmaxspeedvalue = "fanmaxspeedvalue",

                        // Key of GPU temp
                        Keygputemp = "gputemp",

                        // Key of max CPU temp
                        Keymaxcputemp = "maxcputemp",

                        // Key of CPU temp
                        Keycputemp = "cputemp",

                        // Key of max GPU temp
                        Keymaxgputemp = "maxgputemp",

                        // Key of max memory speed
                        KeyMemoryMaxFreq = "MemoryMaxFrequency",

                        // Key of max OC memory speed
                        KeyMemoryOCMaxFreq = "MemoryOCMaxFrequency",

                        // Key of current memory speed
                        KeyMemoryCurrentFreq = "MemoryCurrentFrequency",
                        KeyMemoryOCMode = "MemoryOCMode"
                    };
                }
                return _contractConstants;
            }
        }

        /// <summary>
        /// Gets Contract name
        /// </summary>
        public string ContractName
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets Contract version
        /// </summary>
        public string ContractVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets command name of get capability
        /// </summary>
        public string CommandNameGetCapability
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets command name of set OC status
        /// </summary>
        public string CommandNameSetOCStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Gets command name of get OC status
        /// </summary>
        public string CommandNameGetOCStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Gets command name of get fan speed info
        /// </summary>
        public string CommandNameGetFanSpeed
        {
            get;
            set;
        }

        /// <summary>
        /// Gets command name of get temp info
        /// </summary>
        public string CommandNameGetCPUGPUTemp
        {
            get;
            set;
        }

        /// <summary>
        /// Gets command name of set auto status
        /// </summary>
        public string CommandNameSetAutoStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets command name of get auto status
        /// </summary>
        public string CommandNameGetAutoStatus
        {
            get;
            private set;
        }

        #region various keys readFromDriver and write to XML

        /// <summary>
        /// Gets key of OC mode
        /// </summary>
        public string KeyOCMode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets key of OC status of CPU
        /// </summary>
        public string KeyCPUOCState
        {
            get;
            set;
        }

        /// <summary>
        /// Gets key of OC status of GPU
        /// </summary>
        public string KeyGPUOCState
        {
            get;
            set;
        }

        /// <summary>
        /// Gets key of max frequency of CPU
        /// </summary>
        public string KeyCPUMaxFrequency
        {
            get;
            set;
        }

        /// <summary>
        /// Gets key of max OC frequency of CPU
        /// </summary>
        public string KeyCPUOCMaxFrequency
        {
            get;
            set;
        }

        /// <summary>
        /// Gets key of max TDP of GPU
        /// </summary>
        public string KeyGPUMaxTDP
        {
            get;
            set;
        }

        /// <summary>
        /// Gets key of max OC TDP of GPU
        /// </summary>
        public string KeyGPUOCMaxTDP
        {
            get;
            set;
        }

        /// <summary>
        /// Gets key of Reason
        /// </summary>
        public string KeyReason
        {
            get;
            set;
        }

        /// <summary>
        /// Gets key of GPU OC Type
        /// </summary>
        public string KeyGPUOCType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets key of max GPU mem clock
        /// </summary>
        public string KeyGPUMaxMemclock
        {
            get;
            set;
        }

        /// <summary>
        /// Gets key of max OC GPU mem clock
        /// </summary>
        public string KeyGPUOCMaxMemclock
        {
            get;
            set;
        }

        /// <summary>
        /// Gets key of count
        /// </summary>
        public string KeyCount
        {
            get;
            set;
        }

        /// <summary>
        /// Gets key of CPU fan speed
        /// </summary>
        public string Keyfan1speedvalue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets key of GPU fan speed
        /// </summary>
        public string Keyfan2speedvalue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets key of max fan speed
        /// </summary>
        public string Keyfanmaxspeedvalue
        {
            get;
            set;
        }

        /// <summary>
        /// Gets key of GPU temp
        /// </summary>
        public string Keygputemp
        {
            get;
            set;
        }

        /// <summary>
        /// Gets key of max CPU temp
        /// </summary>
        public string Keymaxcputemp
        {
            get;
            set;
        }

        /// <summary>
        /// Gets key of CPU temp
        /// </summary>
        public string Keycputemp
        {
            get;
            set;
        }

        /// <summary>
        /// Gets key of max GPU temp
        /// </summary>
        public string Keymaxgputemp
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Gets data type of fanspeed response
        /// </summary>
        public string DataTypeOverClockFanspeedResponse
        {
            get;
            set;
        }

        /// <summary>
        /// Gets data type of OC status set
        /// </summary>
        public string DataTypeOverClockSetStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Gets data type of temp response
        /// </summary>
        public string DataTypeOverClockTempInfoResponse
        {
            get;
            set;
        }

        /// <summary>
        /// Gets key of Result of OC switch
        /// </summary>
        public string KeyDidsuccess
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets command name of getting memory info
        /// </summary>
        public string CommandNameGetMemInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets command name of setting memory OC status
        /// </summary>
        public string CommandNameSetMemOCStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets command name of getting memory OC status
        /// </summary>
        public string CommandNameGetMemOCStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets key of max normal memory frequency
        /// </summary>
        public string KeyMemoryMaxFreq
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets key of max OC memory frequency
        /// </summary>
        public string KeyMemoryOCMaxFreq
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets key of current memory Frequency
        /// </summary>
        public string KeyMemoryCurrentFreq
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets data type of memory speed
        /// </summary>
        public string DataTypeOverClockMemoryInfoResponse
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets data type of memory OC status
        /// </summary>
        public string DataTypeOverClockMemoryOCStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets command name of event register
        /// </summary>
        public string CommandNameRegOCChangeEvent
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets key of memory OC mode
        /// </summary>
        public string KeyMemoryOCMode
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets command name of Xtu service active status
        /// </summary>
        public string CommandNameGetXtuServiceStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Gets data type of xtu service status response
        /// </summary>
        public string DataTypeOverClockXtuServiceStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets command name of set overclock parameters 
        /// </summary>
        public string CommandNameSetOverClockParameters
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets command name for get overclock parameters
        /// </summary>
        public string CommandNameGetOverClockParameters
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets data type of overclock item
        /// </summary>
        public string DataTypeOverClockParamterItem 
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets data type for overclock list
        /// </summary>
        public string DataTypeOverClockParamterList
        {
            get;
            private set;
        }
    }
}
