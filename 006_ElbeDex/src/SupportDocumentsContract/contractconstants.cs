/*
 * Contract and command names for the documents service. The class holds only constants, which
 * callers read without creating an instance.
 */
namespace SupportDocumentsContract
{
    public sealed class ContractConstants
    {
        public const string SupportDocumentsContractName = @"SystemInformation.SupportDocuments";

        public const string GetSupportDocumentsCommandName = @"Get-SupportDocuments";

        public const string LaunchSupportDocumentCommandName = @"Launch-SupportDocument";
    }
}
