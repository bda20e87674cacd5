#pragma warning disable 1591

namespace Evritra.Modern.Contracts.NetworkBoost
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
						ContractName = @"Gaming.NetworkBoost",
						ContractVersion = @"1.0.0.0",
						CommandNameGetCapability = @"Get-Capability",
						CommandNameGetDriverStatus = @"Get-DriverStatus",
						CommandNameGetNetUsingProcess = @"Get-NetUsingProcess",
						CommandNameGetProcessInNetBoostList = @"Get-ProcessInNetBoostList",
						CommandNameAddNetBoostList = @"Add-NetBoostList",
						CommandNameDeleteNetBoostList = @"Delete-NetBoostList",
						DataTypeDriverStatus = @"DriverStatus",
						DataTypeNetUsingProcess = @"NetUsingProcess",
						DataTypeProcessInNetBoostList = @"ProcessInNetBoostList"
					};
				}
				return _contractConstants;
			}
		}

		public string ContractName { get; private set; }
		public string ContractVersion { get; private set; }
		public string CommandNameGetCapability { get; private set; }
		public string CommandNameGetDriverStatus { get; private set; }
		public string CommandNameGetNetUsingProcess { get; private set; }
		public string CommandNameGetProcessInNetBoostList { get; private set; }
		public string CommandNameAddNetBoostList { get; private set; }
		public string CommandNameDeleteNetBoostList { get; private set; }
		public string DataTypeDriverStatus { get; private set; }
		public string DataTypeNetUsingProcess { get; private set; }
		public string DataTypeProcessInNetBoostList { get; private set; }
	}
}
#pragma warning restore 1591
