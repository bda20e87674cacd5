/*
 * Holds the string, number and path constants shared by the notification responder and the
 * settings agent. The lowercase choice values are compared against input that ReceiveNotification
 * and GetOfferUIResult lowercase first, so they must stay lowercase for any case to be hit. The
 * settings keys are matched against setting keys ignoring case.
 */
namespace SLRecs
{
    public class SLRecsConstants
    {
        public const string ContinueChoice = "continue";

        public const string DisplayedChoice = "displayed";

        public const string CloseChoice = "close";

        public const string FinishChoice = "finish";

        public const string ErrorChoice = "error";

        public const string RTLErrorChoice = "rtlerror";

        public const string TimeOutChoice = "timeout";

        public const string SystemErrorChoice = "systemerror";

        public const string UIDisplayError = "uidisplayerror";

        public const string OfferAccepted = "offeraccepted";

        public const string UIDimissedBySystem = "uidimissedbysystem";

        public const string UIDismissedByUser = "uidismissedbyuser";

        public const string UIDismissedByTimeout = "uidismissedbytimeout";

        public const string OfferDeclined = "offerdeclined";

        /// <summary>
        /// PascalCase forms of the same outcome names as the lowercase values above; the switch
        /// statements in the responder compare only against the lowercase ones.
        /// </summary>
        public const string ContinueUserChoice = "Continue";

        public const string UIDismissedByUserChoice = "UIDismissedByUser";

        public const string DisplayedUserChoice = "Displayed";

        public const string UIDimissedBySystemChoice = "UIDimissedBySystem";

        public const string UIDismissedByTimeoutUserChoice = "UIDismissedByTimeout";

        public const string UIDisplayErrorChoice = "UIDisplayError";

        /// <summary>
        /// Page reported when a notification carries no page, or one that does not parse as an
        /// unsigned integer. Also the starting CurrentPageNumber of the settings agent.
        /// </summary>
        public const int DefaultPageNumber = 1;

        /// <summary>
        /// Built again on each read: %PROGRAMDATA% is expanded from the current environment and
        /// joined with the relative file path.
        /// </summary>
        public static string MachineInformationPath
        {
            get
            {
                return System.IO.Path.Combine(System.Environment.ExpandEnvironmentVariables("%PROGRAMDATA%"), "Evritra\\ImController\\shared\\MachineInformation.xml");
            }
        }

        public static readonly string PromotionsADPolicyKey = "B3FA2B6F-4F61-4B57-8E7F-558FF3C40634";
        public static readonly string ADRegistryRoot = @"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Evritra\E046963F.EvritraCompanion_k1h2ywk1493x8";
        
        public static readonly string PromotionsSettingsKey = "GenericMessagingPlugin.Notifications.SLRecs";
        
        public static readonly string UITemplateSettingsKey = "GenericMessagingPlugin.SLRecsUITemplate";

        public static readonly string NewWindowsVersionFilterSettingsKey = "GenericMessagingPlugin.NewWindowsVersionFilter";

        public static readonly string ProtocolWhiteListSettingsKey = "GenericMessagingPlugin.ProtocolWhiteList";

        public static readonly string GMPPluginRegPath = @"HKEY_CURRENT_USER\Software\Evritra\ImController\PluginData\GenericMessagingPlugin\";

        public static readonly string PageNumberRegKeyName = "SLRecs";

        /// <summary>
        /// GMPPluginRegPath ends with a backslash, so appending the key name gives the full subkey
        /// path.
        /// </summary>
        public static readonly string PageNumberRegPath = GMPPluginRegPath + PageNumberRegKeyName;

        public static readonly string PageNumberRegValueName = "PageToLoad";
        
        /// <summary>
        /// Compared as a case-insensitive prefix of the userChoice in displayed notifications, so
        /// both 'displayed' and 'Displayed.2' pass.
        /// </summary>
        public static readonly string DisplayPrefix = "displayed";

        public static readonly string ParamPrefix = "param?";
        
        public static readonly string UiTemplate = "uiTemplate";

        public static readonly string Name = "name";

        public static readonly string StartPage = "startPage";

        public static readonly string NotificationId = "notificationid";

        public static readonly string Choice = "choice";

        public static readonly string UserChoice = "userchoice";
    }
}
