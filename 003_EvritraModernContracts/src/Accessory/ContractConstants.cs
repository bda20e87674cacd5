/*
 * Lazily creates one shared instance that holds the accessory contract's name, version and two
 * command names. The Get getter takes a lock on every read, so concurrent first callers create it
 * only once. Every caller then receives that same object, whose setters are private.
 */
#pragma warning disable 1591

namespace Evritra.Modern.Contracts.Accessory 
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
					_contractConstants.ContractName = @"Gaming.Accessory";
					_contractConstants.ContractVersion = @"1.0.0.0";
					_contractConstants.CommandNameGetCapability = @"Get-Capability";
					_contractConstants.CommandNameSetLaunch = @"Set-Launch";											
				}
				}
				
				return _contractConstants;
			}
		}
		
		public string ContractName { get; private set; }

		public string ContractVersion { get; private set; }

		public string CommandNameGetCapability { get; private set; }

		public string CommandNameSetLaunch { get; private set; }

	}
}
#pragma warning restore 1591
