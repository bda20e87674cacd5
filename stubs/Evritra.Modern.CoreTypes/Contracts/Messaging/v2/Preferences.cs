// Stand-in for the maker's core types: the messaging preferences of the messaging contract (Messaging.v2).
// The parts name the two states in several ways (Enable/Enabled/On, Disable/Disabled/Off/OptOut): they are one value each.
namespace Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Preferences
{
    public enum Preference
    {
        Unknown = 0,
        Enable = 1,
        Enabled = Enable,
        On = Enable,
        Disable = 2,
        Disabled = Disable,
        Off = Disable,
        OptOut = Disable
    }

    public class CategoryGetPreference
    {
        public string CategoryId { get; set; }
        public Preference Value { get; set; }
        public bool IsManaged { get; set; }
        public string DisplayName { get; set; }
        public string DisplayDescription { get; set; }
    }

    public class CategorySetPreference
    {
        public string CategoryId { get; set; }
        public Preference Value { get; set; }
    }

    public class ApplicationPreference
    {
        public string AppId { get; set; }
        public CategoryGetPreference[] CategoryList { get; set; }
    }

    public class MessagingPreferenceGetRequest
    {
        public string AppId { get; set; }
        public string lang { get; set; }
    }

    public class MessagingPreferenceGetResponse
    {
        public ApplicationPreference AppPreference { get; set; }
    }

    public class MessagingPreferenceSetRequest
    {
        public string AppId { get; set; }
        public CategorySetPreference[] CategoryList { get; set; }
    }
}
