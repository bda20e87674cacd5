/*
 * Serves two requests from the support documents contract. Listing sets the string culture and
 * picks providers by request type. It then collects their groups on a worker thread, with the UI
 * language preferred and English as backup, and filters them through DocumentSecurityAgent before
 * building the response. Launching runs FileLaunchAgent on a worker thread. Both methods turn
 * exceptions into Fail responses that carry the exception text instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElbeDex.SupportDocs.Services.ManualAgents;
using ElbeDex.SupportDocs.Services.WarrantyAgents;
using ElbeDex.SupportDocs.Utilities;
using SupportDocumentsContract.DataTypes;
using SupportDocumentsContract.DataTypes.GetSupportDocuments;
using SupportDocumentsContract.DataTypes.LaunchSupportDocument;

namespace ElbeDex.SupportDocs.Services
{
    /// <summary>
    /// Support document controller
    /// </summary>
    internal class SupportDocsAgent
    {
        /// <summary>
        /// Gets an adjusted list of support documents based on the state of the system
        /// </summary>
        /// <param name="request">Support documents request</param>
        /// <returns>Support document list matching the requested state.</returns>
        public async Task<SupportDocumentsResponse> GetSupportDocumentsAsync(SupportDocumentsRequest request)
        {
            // Every branch below assigns this, so a non-null response is returned.
            SupportDocumentsResponse response = null;

            try
            {
                // A missing request or a blank UiLanguage is rejected before any provider runs,
                // since the language drives both the string lookups and the file searches.
                if (request != null && !string.IsNullOrWhiteSpace(request.UiLanguage))
                {
                    // Must run before the providers, which build display names with
                    // StringLoader.GetString while they scan.
                    StringLoader.SetCulture(request.UiLanguage);

                    var documentProviders = new List<ISupportDocumentProvider>();
                    // Help and any unlisted request type share the manual providers; only Warranty
                    // uses the warranty terms provider.
                    switch (request.RequestType)
                    {
                        case RequestType.Help:
                        default:
                            // Provider order sets group order in the result: Windows 10 manuals
                            // first, then brand PDFs, then legacy Think guides.
                            documentProviders = new List<ISupportDocumentProvider>
                            {
                                new Windows10ManualProvider(),
                                new EvritraAndIdeaManualProvider(),
                                new LegacyThinkManualProvider()
                            };
                            break;
                        case RequestType.Warranty:
                            documentProviders = new List<ISupportDocumentProvider>
                            {
                                new ThinkWarrantyTermsProvider()
                            };
                            break;
                    }

                    var documents = new List<Group>();

                    // Providers run one after another inside a single thread-pool task, so the
                    // shared list is filled by one thread. ConfigureAwait(true) resumes on the
                    // captured context after the scan.
                    await Task.Run(() =>
                    {
                        foreach (var provider in documentProviders)
                        {
                            // "en" is the fixed backup language. A provider that returns null or
                            // an empty list adds nothing.
                            var tempDocuments = provider.GetApplicableDocuments(request.UiLanguage, "en");
                            if (tempDocuments != null && tempDocuments.Count > 0)
                            {
                                documents.AddRange(tempDocuments);
                            }
                        }
                    }).ConfigureAwait(true);

                    if (documents != null && documents.Count > 0)
                    {
                        // The security agent returns the allowed groups in Item1 and a description
                        // in Item2. An empty Item1 is treated as a failure, and Item2 becomes the
                        // reason.
                        var documentList = DocumentSecurityAgent.EnforceSecurityRules(documents, request.RequestType);
                        if (documentList != null && documentList.Item1 != null && documentList.Item1.Count > 0)
                        {
                            response = new SupportDocumentsResponse
                            {
                                Result = Result.Success,
                                GroupList = documentList.Item1,
                                ResultDescription = documentList.Item2
                            };
                        }
                        else
                        {
                            var errorMessage = string.Empty;
                            if (documentList == null)
                            {
                                errorMessage = "Error in the document security agent.";
                            }
                            else
                            {
                                errorMessage = documentList.Item2;
                            }

                            response = new SupportDocumentsResponse
                            {
                                Result = Result.Fail,
                                ResultDescription = errorMessage
                            };
                        }
                    }
                    else
                    {
                        response = new SupportDocumentsResponse
                        {
                            Result = Result.Fail,
                            ResultDescription = "GetSupportDocumentsAsync: No local documents found."
                        };
                    }
                }
                else
                {
                    response = new SupportDocumentsResponse
                    {
                        Result = Result.Fail,
                        ResultDescription = "GetSupportDocumentsAsync: Request object was incomplete."
                    };
                }
            }
            catch (Exception exception)
            {
                // Concatenation uses the exception's ToString, so the message and stack trace end
                // up in the description.
                response = new SupportDocumentsResponse
                {
                    Result = Result.Fail,
                    ResultDescription = "GetSupportDocumentsAsync Failure: " + exception
                };
            }

            return response;
        }

        /// <summary>
        /// Launches the specified support document
        /// </summary>
        /// <param name="request">Support document launch request</param>
        /// <returns>Response to the launch request.</returns>
        public async Task<SupportDocumentLaunchResponse> LaunchSupportDocumentAsync(SupportDocumentLaunchRequest request)
        {
            SupportDocumentLaunchResponse response = null;

            try
            {
                await Task.Run(() =>
                {
                    // LaunchFile catches its own exceptions and reports them as Warning. This
                    // handler therefore sees only failures outside that call, such as a null
                    // request.
                    response = FileLaunchAgent.LaunchFile(request.LaunchFile, request.RequestType);
                }).ConfigureAwait(true);
            }
            catch (Exception exception)
            {
                response = new SupportDocumentLaunchResponse
                {
                    Result = Result.Fail,
                    ResultDescription = "LaunchSupportDocumentAsync Failure: " + exception
                };
            }

            return response;
        }
    }
}
