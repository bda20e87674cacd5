#pragma warning disable 1591

namespace Evritra.Modern.Contracts.GameRecorder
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
						ContractName = @"Gaming.GameRecorder",
						ContractVersion = @"1.0.0.0",
						CommandNameGetCapability = @"Get-Capability",
						CommandNameRecordToggle = @"Do-RecordToggle",
						CommandNameGetRecorderSettingsSettings = @"Get-RecorderSettings",
						CommandNameSetRecorderSettingsSettings = @"Set-RecorderSettings",
						CommandNameGetStatus = @"Get-Status",
						DataTypeRecorderSettings = @"RecorderSettings",
						DataTypeRecorderStatus = @"RecorderStatus"
					};
				}
				return _contractConstants;
			}
		}

		public string ContractName { get; private set; }

		public string ContractVersion { get; private set; }

		public string CommandNameGetCapability { get; private set; }

		public string CommandNameRecordToggle { get; private set; }

		public string CommandNameGetRecorderSettingsSettings { get; private set; }

		public string CommandNameSetRecorderSettingsSettings { get; private set; }

		public string CommandNameGetStatus { get; private set; }

		public string DataTypeRecorderSettings { get; private set; }

		public string DataTypeRecorderStatus { get; private set; }
	}
}
#pragma warning restore 1591
