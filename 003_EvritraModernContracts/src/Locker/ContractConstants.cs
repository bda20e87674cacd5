#pragma warning disable 1591

namespace Evritra.Modern.Contracts.Locker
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
						ContractName = @"Gaming.Locker",
						ContractVersion = @"1.0.0.0",
						CommandNameGetCapability = @"Get-Capability",
						CommandNameGetLockStatus = @"Get-LockStatus",
						CommandNameGetAutoStatus = @"Get-AutoStatus",
						CommandNameSetAutoStatus = @"Set-AutoStatus",
						CommandNameRegLockerChangeEvent = @"Reg-LockerChangeEvent",
						CommandNameLockAllKey = @"Set-LockAllKey",
						CommandNameUnLockAllKey = @"Set-UnLockAllKey",
						DataTypeKeyLockInformation = @"KeyLockInformation",
						DataTypeAutoStatusInformation = @"CommonAutoStatusInformation"
					};
				}
				return _contractConstants;
			}
		}

		public string ContractName { get; private set; }
		public string ContractVersion { get; private set; }
		public string CommandNameGetCapability { get; private set; }
		public string CommandNameGetLockStatus { get; private set; }
		public string CommandNameGetAutoStatus { get; private set; }
		public string CommandNameSetAutoStatus { get; private set; }
		public string CommandNameRegLockerChangeEvent { get; private set; }
		public string CommandNameLockAllKey { get; private set; }
		public string CommandNameUnLockAllKey { get; private set; }
		public string DataTypeKeyLockInformation { get; private set; }
		public string DataTypeAutoStatusInformation { get; private set; }
	}
}
#pragma warning restore 1591
