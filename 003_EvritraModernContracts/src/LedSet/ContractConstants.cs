#pragma warning disable 1591

namespace Evritra.Modern.Contracts.LedSet
{
	public sealed class ContractConstants
	{
		private static ContractConstants _contractConstants;
		public static ContractConstants Get
		{
			get
			{
				if (_contractConstants == null)
				{
					_contractConstants = new ContractConstants
					{
						ContractName = @"Gaming.LedSet",
						ContractVersion = @"1.0.0.0",
						CommandNameGetCapability = @"Get-Capability",
						CommandNameGetCapabilityByWMI = @"Get-CapabilityByWMI",
						CommandNameSetAndSaveLedStatus = @"Set-AndSaveLedStatus",
						CommandNameSetLedProfileID = @"Set-LedProfileID",
						CommandNameReadLedProfileByID = @"Read-LedProfileByID",
						CommandNameSetLedDefaultProfileByID = @"Set-LedDefaultProfileByID",
						CommandNameSetBrightnessStatus = @"Set-BrightnessStatus",
						CommandNameRegLedProfileSwithEvent = @"Reg-LedProfileSwitchEvent",
						DataTypeLedInformationResponse = @"LedInformationResponseCS",
						DataTypeLedGetProfileIDResponse = @"LedGetProfileIDResponseCS"
					};
				}
				return _contractConstants;
			}
		}

		public string ContractName { get; private set; }
		public string ContractVersion { get; private set; }
		public string CommandNameGetCapability { get; private set; }
		public string CommandNameGetCapabilityByWMI { get; private set; }
		public string CommandNameSetAndSaveLedStatus { get; private set; }
		public string CommandNameSetLedProfileID { get; private set; }
		public string CommandNameReadLedProfileByID { get; private set; }
		public string CommandNameSetLedDefaultProfileByID { get; private set; }
		public string CommandNameSetBrightnessStatus { get; private set; }
		public string CommandNameRegLedProfileSwithEvent { get; private set; }
		public string DataTypeLedInformationResponse { get; private set; }
		public string DataTypeLedGetProfileIDResponse { get; private set; }
	}
}
#pragma warning restore 1591
