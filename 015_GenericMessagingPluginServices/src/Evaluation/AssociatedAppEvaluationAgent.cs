/*
 * Decides whether a message may be shown, based on whether the app tied to it is present for the
 * current user. Evaluate first asks the SLRecs settings agent whether the message is exempt.
 * Otherwise it looks for the app in two ways: as a package, using the message's Association as the
 * package family name, and as a registered AppUserModelId in the registry. The message fails only
 * when neither lookup finds the app.
 */
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.VantageService.Utilities.RegistryUtil;
using System;
using System.Linq;
using GenericMessagingPlugin.Model;
using SLRecs;
using Windows.Management.Deployment;

namespace GenericMessagingPlugin.Services.Evaluation
{
    public static class AssociatedAppEvaluationAgent
    {
        /// <summary>
        /// Carries the pass/fail outcome together with the reason that decided it, so callers can
        /// log or branch on the cause.
        /// </summary>
        public struct AssociatedAppResult
        {
            public AssociatedAppResult(EvaluationResult result, ReasonType reason)
            {
                OverallResult = result;
                Reason = reason;
            }

            public EvaluationResult OverallResult { get; }

            public ReasonType Reason { get; }
        }

        public enum ReasonType
        {
            SLRecsOnePageNoVantageMsg = 0,
            AssociatedAppNotInstalled = 1,
            AssociatedAppInstalled = 2,
        }
        /// <summary>
        /// Evaluate if the app associated with the message is installed
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static AssociatedAppResult Evaluate(Message message)
        {
            // The exemption is tested first; when it applies, neither install lookup runs, and the
            // message passes whether or not the app exists.
            if (SLRecsSettingsAgent.GetInstance().IsSLRecsOnePageWithoutVantageMessage(message.Id))
            {
                Logger.Log(Logger.LogSeverity.Information, "AssociatedAppEvaluation passed since it is SLRecsOnePageNoVantageMsg");
                return new AssociatedAppResult(EvaluationResult.Pass, ReasonType.SLRecsOnePageNoVantageMsg);
            }
            else if (!IsUwpAppInstalled(message.Association) && !IsDesktopAppInstalled(message.AppUserModelId))
            {
                // Reached only when both lookups report absent; because && short-circuits, the
                // registry lookup runs only after the package lookup has returned false.
                Logger.Log(Logger.LogSeverity.Information, $"Message: {message.Id} is not applicable since associated app: {message.AppUserModelId} is not installed.");
                return new AssociatedAppResult(EvaluationResult.Fail, ReasonType.AssociatedAppNotInstalled);
            }
            else
            {
                // Either lookup finding the app is enough to pass.
                return new AssociatedAppResult(EvaluationResult.Pass, ReasonType.AssociatedAppInstalled);
            }
        }

        /// <summary>
        /// This using following code: PackageManager().FindPackagesForUser(string.Empty, PackageIdentifier)
        /// To detect if a package is installed.
        /// If PackageIdentifier is empty return false
        /// </summary>
        /// <param name="pfn"></param>
        /// <returns></returns>
        private static bool IsUwpAppInstalled(string pfn)
        {
            // A message with no package family name is reported as not installed here, leaving the
            // decision to the AppUserModelId registry check.
            if (string.IsNullOrEmpty(pfn))
            {
                return false;
            }

            // An empty user security identifier makes PackageManager search the current user's
            // packages; Any is true when at least one package with this family name exists.
            return new PackageManager().FindPackagesForUser(string.Empty, pfn).Any();
        }

        /// <summary>
        /// This using following code: RegistryHelper().QuerySubKeys("HKEY_CLASSES_ROOT\\AppUserModelId")
        /// To detect it aumid is installed.
        /// If aumid is empty return false
        /// </summary>
        /// <param name="aumid"></param>
        /// <returns></returns>
        private static bool IsDesktopAppInstalled(string aumid)
        {
            if (string.IsNullOrEmpty(aumid))
            {
                return false;
            }

            try
            {
                // Matches the AUMID against the subkey names under that key, ignoring case, so a
                // differently cased registration still counts as installed.
                return new RegistryHelper().QuerySubKeys("HKEY_CLASSES_ROOT\\AppUserModelId", false).Any(x => x.Equals(aumid, StringComparison.InvariantCultureIgnoreCase));
            }
            catch(Exception e)
            {
                // A registry failure is logged and treated as not installed, so Evaluate then
                // fails the message unless the package lookup already found it.
                Logger.Log(Logger.LogSeverity.Warning, "Exception while IsDesktopAppInstalled(" + aumid + "). ErrMsg:" + e.Message);
            }

            return false;
        }
    }
}
