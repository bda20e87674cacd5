/*
 * Lazily creates one locked, shared instance with the GameUserCommon contract's name and version.
 * Its command name equals the GameSystemCommon one, so only the contract name tells the two apart.
 * Private setters keep the values fixed after first access.
 */
#pragma warning disable 1591

namespace Evritra.Modern.Contracts.GameUserCommon
{
	public sealed class ContractConstants
	{
		private static ContractConstants _contractConstants;
		private static readonly object _syncRoot = new object();
		public static ContractConstants Get
		{
			get
			{
				lock (_syncRoot)
				{
				if (_contractConstants == null)
				{
					_contractConstants = new ContractConstants();
					_contractConstants.ContractName = @"Gaming.GameUserCommon";
					_contractConstants.ContractVersion = @"1.0.0.0";
					_contractConstants.CommandNameGetAllCapability = @"Get-GetAllCapability";
				}
				}
				
				return _contractConstants;
			}
		}
		
	
		public string ContractName { get; private set; }
		
		public string ContractVersion { get; private set; }
		
			public string CommandNameGetAllCapability { get; private set; }
		
		
	}
}
#pragma warning restore 1591
