/*
 * Opens a support document file in its own process once the document security check allows it for
 * the given request type. It reports the outcome as a SupportDocumentLaunchResponse instead of
 * throwing: Success with the process ID; Fail for an empty path, a denied file or no process; and
 * Warning when an exception escapes the launch steps.
 */
using System;
using System.Diagnostics;
using System.IO;
using ElbeDex.SupportDocs.Utilities;
using Evritra.Modern.Utilities.Services.Logging;
using SupportDocumentsContract.DataTypes;
using SupportDocumentsContract.DataTypes.LaunchSupportDocument;

namespace ElbeDex.SupportDocs.Services
{
    /// <summary>
    /// Launch agent for opening support documents
    /// </summary>
    public class FileLaunchAgent
    {
        /// <summary>
        /// Launches the document at the provided file path if the document security rules allow it.
        /// </summary>
        /// <param name="filePath">File path of the document to launch</param>
        /// <param name="requestType">Request type for which a document was requested</param>
        /// <returns>Support document launch response</returns>
        public static SupportDocumentLaunchResponse LaunchFile(string filePath, RequestType requestType)
        {
            var response = new SupportDocumentLaunchResponse();

            try
            {
                if (!string.IsNullOrWhiteSpace(filePath))
                {
                    var file = new FileInfo(filePath);
                    // The security check returns a pair. Item1 says whether launching is allowed,
                    // and Item2 holds the reason, which becomes the response description when the
                    // launch is denied.
                    var isLaunchable = DocumentSecurityAgent.IsFileAllowedToBeLaunched(file, requestType);

                    if (isLaunchable.Item1)
                    {
                        // Process.Start can return null when no new process is started for the
                        // file, so that case is reported as a failure. The using block disposes
                        // the Process handle, not the launched program.
                        using (var process = Process.Start(file.FullName))
                        if (process != null)
                        {
                            // Blocks until the started process is idle and waiting for input. For
                            // a process without a message loop this throws
                            // InvalidOperationException, which ends in the Warning branch below.
                            process.WaitForInputIdle();

                            if (process.Id > 0)
                            {
                                response.Result = Result.Success;
                                response.ResultDescription = $"Document successfully launched with ID {process.Id}";
                            }
                            else
                            {
                                response.Result = Result.Fail;
                                response.ResultDescription = "Document did not launch. Process ID was less than zero.";
                            }
                        }
                        else
                        {
                            response.Result = Result.Fail;
                            response.ResultDescription = "Document did not launch. Process was null.";
                        }
                    }
                    else
                    {
                        response.Result = Result.Fail;
                        response.ResultDescription = isLaunchable.Item2;
                    }
                }
                else
                {
                    response.Result = Result.Fail;
                    response.ResultDescription = "Document did not launch. File path was null or empty.";
                }
            }
            catch (Exception ex)
            {
                // Warning rather than Fail marks launches that broke on an exception, such as one
                // thrown by Process.Start or WaitForInputIdle, as opposed to the checked failures
                // above. The exception detail goes only to the log.
                response.Result = Result.Warning;
                response.ResultDescription = "Document did not launch. Exception was thrown.";
                Logger.Log(Logger.LogSeverity.Warning, "FileLaunchAgent: Failed to launch document", ex);
            }

            return response;
        }
    }
}
