// Stand-in for the maker's multimedia core types: a settings answer as lists of key/value settings.
using System.Collections.Generic;

namespace Evritra.Multimedia.CoreTypes
{
    public class SettingsBase
    {
        public List<SettingList> SettingList { get; set; } = new List<SettingList>();
    }

    public class SettingList
    {
        public List<Setting> Setting { get; set; } = new List<Setting>();
    }

    public class Setting
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
