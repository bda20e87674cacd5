/*
 * String names for one contract and its commands. Each is a compile-time constant, so code that
 * uses them embeds the value when it is built, and other assemblies pick up a changed value only
 * after recompiling.
 */
namespace SecurityCenterContract
{
    public class ContractConstants
    {
        public const string SecurityCenterContractName = "SystemInformation.SecurityCenter";

        public const string GetSecurityInformationCommandName = @"Get-SecurityInformation";
        public const string LaunchDashlaneAppCommandName = @"Launch-DashlaneApp";
        public const string LaunchQuickSettingsCommandName = @"Launch-QuickSettings";
        public const string LaunchUACControlCommandName = @"Launch-UACControl";
        public const string LaunchBitLockerControlCommandName = @"Launch-BitLockerControl";
        public const string DoMcAfeeActionsCommandName = @"Do-McAfeeActions";
    }
}
