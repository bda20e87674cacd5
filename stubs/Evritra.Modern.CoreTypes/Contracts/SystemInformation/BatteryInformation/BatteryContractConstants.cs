// Stand-in for the maker's core types: the names of the battery information contract (SystemInformation.Battery).
namespace Evritra.Modern.CoreTypes.Contracts.SystemInformation.BatteryInformation
{
    public sealed class BatteryContractConstants
    {
        public static BatteryContractConstants Get { get; } = new BatteryContractConstants();

        public string ContractName => "SystemInformation.Battery";

        /// <summary>Asks for every battery's information (answer: BatteryInformationResponse).</summary>
        public string CommandNameGetBatteryInformation => "Get-BatteryInformation";
    }
}
