// Stand-in for the maker's multimedia core types: the generic key/value contracts that multimedia plug-ins
// exchange as XML (MmDictionary for key/value lists, GenericControlType for keyed control actions).
using System.Collections.Generic;

namespace Evritra.Multimedia.CoreTypes.GenericTypes
{
    public class MmDictionary
    {
        public List<MmDictionaryKeyValueList> Items { get; set; } = new List<MmDictionaryKeyValueList>();
    }

    public class MmDictionaryKeyValueList
    {
        public List<MmDictionaryKeyValueListItem> Item { get; set; } = new List<MmDictionaryKeyValueListItem>();
    }

    public class MmDictionaryKeyValueListItem
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }

    public class GenericControlType
    {
        public List<ControlItem> ControlItems { get; set; } = new List<ControlItem>();
    }

    public class ControlItem
    {
        public List<KeyValueControl> KeyValueControls { get; set; } = new List<KeyValueControl>();
    }

    public class KeyValueControl
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
