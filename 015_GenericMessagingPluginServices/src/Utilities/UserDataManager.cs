using Evritra.Modern.CoreTypes.Contracts.SystemInformation;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Wrappers.Settings;
using EvritraAppsApi.Utilities;

namespace GenericMessagingPlugin.Utilities
{
    /// <summary>What the cloud campaigns were asked for: the machine's description.</summary>
    public class UserDataInformation
    {
        public MachineInformation MachineInformation { get; set; }
    }

    public interface IUserDataManager
    {
        bool IsUserDataModified(UserDataInformation userData);
        void SaveUserData(UserDataInformation userData);
    }

    /// <summary>Keeps a hash of the last user data sent in the plug-in's settings container (value UserDataHash).</summary>
    public class UserDataManagerBase : IUserDataManager
    {
        private const string HashValueName = "UserDataHash";
        private readonly IContainerSystem _containerSystem;

        public UserDataManagerBase(IContainerSystem containerSystem)
        {
            _containerSystem = containerSystem;
        }

        public bool IsUserDataModified(UserDataInformation userData)
        {
            var saved = _containerSystem.LoadContainer(Constants.MessagingRegistryKey)?.GetValue(HashValueName)?.GetValueAsString();
            return saved != Hash(userData);
        }

        public void SaveUserData(UserDataInformation userData)
        {
            _containerSystem.LoadContainer(Constants.MessagingRegistryKey)?.SetValue(HashValueName, Hash(userData));
        }

        private static string Hash(UserDataInformation userData)
        {
            return SHA256Wrapper.GetSha256Hash(userData?.MachineInformation == null ? string.Empty : Serializer.Serialize(userData.MachineInformation));
        }
    }
}
