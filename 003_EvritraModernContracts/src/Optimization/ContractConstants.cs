#pragma warning disable 1591

namespace Evritra.Modern.Contracts.Optimization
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
						ContractName = @"Gaming.Optimization",
						ContractVersion = @"1.0.0.0",
						CommandNameGetCapability = @"Get-Capability",
						CommandNameDeleteAutoListFile = @"Delete-AutoListFile",
						CommandNameGetProcessRunning = @"Get-ProcessRunning",
						CommandNameGetProcessInAutoList = @"Get-ProcessInAutoList",
						CommandNameRelease = @"Set-Release",
						CommandNameAddAutoList = @"Add-AutoList",
						CommandNameDeleteAutoList = @"Delete-AutoList",
						DataTypeProcessRunning = @"ProcessRunning",
						DataTypeProcessInAutoList = @"ProcessInAutoList"
					};
				}
				return _contractConstants;
			}
		}

		public string ContractName { get; private set; }
		public string ContractVersion { get; private set; }
		public string CommandNameGetCapability { get; private set; }
		public string CommandNameDeleteAutoListFile { get; private set; }
		public string CommandNameGetProcessRunning { get; private set; }
		public string CommandNameGetProcessInAutoList { get; private set; }
		public string CommandNameRelease { get; private set; }
		public string CommandNameAddAutoList { get; private set; }
		public string CommandNameDeleteAutoList { get; private set; }
		public string DataTypeProcessRunning { get; private set; }
		public string DataTypeProcessInAutoList { get; private set; }
	}
}
#pragma warning restore 1591
