using System;
using System.Threading;
using System.Threading.Tasks;
using ElbeDex.SupportDocs.Services;
using ElbeDex.SupportDocs.Services.ManualAgents;
using Evritra.Modern.ImController.ImClient.Models;
using SupportDocumentsContract.DataTypes;
using SupportDocumentsContract.DataTypes.GetSupportDocuments;
using SupportDocumentsContract.DataTypes.LaunchSupportDocument;

namespace ElbeDex
{
    /// <summary>
    /// Answers the support documents contract: the local documents (with the online user guide's link for help)
    /// and the launch of one of them.
    /// </summary>
    internal class SupportDocumentsResponder
    {
        private readonly SupportDocsAgent _supportDocsAgent = new SupportDocsAgent();
        private readonly IOnlineUserGuideInterface _onlineUserGuide = new OnlineUserGuideAgent();

        public async Task<BrokerResponseTask> GetSupportDocumentsAsync(ContractRequest request, Func<string, bool> intermediateResponse, CancellationToken cancellationToken)
        {
            var documentsRequest = PluginEntry.Read<SupportDocumentsRequest>(request);
            var response = await _supportDocsAgent.GetSupportDocumentsAsync(documentsRequest);
            if (documentsRequest.RequestType == RequestType.Help && !string.IsNullOrWhiteSpace(documentsRequest.UiLanguage))
            {
                response.OnlineUserGuide = await _onlineUserGuide.GetUserGuideLinkAsync(documentsRequest.UiLanguage);
            }

            return PluginEntry.Respond(response);
        }

        public async Task<BrokerResponseTask> LaunchSupportDocumentAsync(ContractRequest request, Func<string, bool> intermediateResponse, CancellationToken cancellationToken)
        {
            return PluginEntry.Respond(await _supportDocsAgent.LaunchSupportDocumentAsync(PluginEntry.Read<SupportDocumentLaunchRequest>(request)));
        }
    }
}
