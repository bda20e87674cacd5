#pragma warning disable 1591

namespace Evritra.Modern.Contracts.GSync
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
						ContractName = @"Gaming.GSync",
						ContractVersion = @"1.0.0.0",
						CommandNameGetCapability = @"Get-Capability",
						CommandNameGetGSyncStatus = @"Get-GSyncStatus",
						CommandNameSetGSyncStatus = @"Set-GSyncStatus",
						DataTypeGSyncStatus = @"GSyncStatus"
					};
				}
				return _contractConstants;
			}
		}

		public string ContractName { get; private set; }
		public string ContractVersion { get; private set; }
		public string CommandNameGetCapability { get; private set; }
		public string CommandNameGetGSyncStatus { get; private set; }
		public string CommandNameSetGSyncStatus { get; private set; }
		public string DataTypeGSyncStatus { get; private set; }
	}
}
#pragma warning restore 1591
