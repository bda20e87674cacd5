#pragma warning disable 1591

namespace Evritra.Modern.Contracts.MagicYKey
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
						ContractName = @"Gaming.MagicYKey",
						ContractVersion = @"1.0.0.0",
						CommandNameGetCapability = @"Get-Capability",
						CommandNameGetAllInfo = @"Get-AllInfo",
						CommandNameSetMacroKey = @"Set-MacroKey",
						CommandNameSetLoop = @"Set-Loop",
						CommandNameSetDelay = @"Set-Delay",
						CommandNameSetMacroKeySwitch = @"Set-MacroKeySwitch",
						CommandNameStartRecord = @"Start-Record",
						CommandNameStopRecord = @"Stop-Record",
						CommandNameGetMacroKey = @"Get-MacroKey",
						CommandNameSetKeyMapMacro = @"Set-KeyMapMacro",
						CommandNameSetClear = @"Set-Clear",
						CommandNameLaunchUWP = @"Launch-UWP",
						DataTypeAllKeyInfo = @"AllKeyInfo",
						DataTypeMacroKeyValue = @"MacroKeyValue"
					};
				}
				return _contractConstants;
			}
		}

		public string ContractName { get; private set; }
		public string ContractVersion { get; private set; }
		public string CommandNameGetCapability { get; private set; }
		public string CommandNameGetAllInfo { get; private set; }
		public string CommandNameSetMacroKey { get; private set; }
		public string CommandNameSetLoop { get; private set; }
		public string CommandNameSetDelay { get; private set; }
		public string CommandNameSetMacroKeySwitch { get; private set; }
		public string CommandNameStartRecord { get; private set; }
		public string CommandNameStopRecord { get; private set; }
		public string CommandNameGetMacroKey { get; private set; }
		public string CommandNameSetKeyMapMacro { get; private set; }
		public string CommandNameSetClear { get; private set; }
		public string CommandNameLaunchUWP { get; private set; }
		public string DataTypeAllKeyInfo { get; private set; }
		public string DataTypeMacroKeyValue { get; private set; }
	}
}
#pragma warning restore 1591
