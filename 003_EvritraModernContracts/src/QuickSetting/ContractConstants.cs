namespace Evritra.Modern.Contracts.QuickSetting
{
    using System;
    using Evritra.Modern.Contracts.GameSystemCommon;
    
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
                        ContractName = GameSystemCommon.ContractConstants.Get.ContractName,

                        // Version of this Contract.
                        ContractVersion = GameSystemCommon.ContractConstants.Get.ContractVersion,

                        // Name of the Set command
                        CommandNameSetStatus = "QuickSettingSetStatus",

                        // Name of the Get command
                        CommandNameGetStatus = "QuickSettingGetStatus",

                        // Name of the Event register command
                        CommandnameRegQuickSettingStatusChangeEvent = "RegQuickSettingStatusChangeEvent",

                        // Data type of Status request
                        DataTypeQuickSettingStatusRequest = "QuickSettingStatusRequest",

                        // Data type of Status Set request
                        DataTypeQuickSettingSetStatusRequest = "QuickSettingSetStatusRequest",

                        // Data type of Status response
                        DataTypeQuickSettingStatus = "QuickSettingStatus"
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
        /// Gets command name of set status
        /// </summary>
        public string CommandNameSetStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets command name of get status
        /// </summary>
        public string CommandNameGetStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets command name of event register
        /// </summary>
        public string CommandnameRegQuickSettingStatusChangeEvent
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets data type of status request
        /// </summary>
        public string DataTypeQuickSettingStatusRequest
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets data type of status set request
        /// </summary>
        public string DataTypeQuickSettingSetStatusRequest
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets data type of status response
        /// </summary>
        public string DataTypeQuickSettingStatus
        {
            get;
            private set;
        }
    }
}
