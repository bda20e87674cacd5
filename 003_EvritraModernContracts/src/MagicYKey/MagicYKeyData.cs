namespace Evritra.Modern.Contracts.MagicYKey
{
    using System.Xml.Serialization;

    /// <summary>Everything about the macro keys: the keyboard's keys, which key runs which macro, and the macros.</summary>
    [XmlRoot(ElementName = "AllKeyInfo", Namespace = null)]
    public sealed class AllKeyInfo
    {
        public KeyboardType KeyboardType { get; set; }
        public KeyMapMacroValue KeyMapMacroValue { get; set; }
        public MacroKeyValue MacroKeyValue { get; set; }
    }

    /// <summary>The keyboard's macro-key type (0 none, 1 M-keys, 2 number pad) and its keys.</summary>
    public sealed class KeyboardType
    {
        [XmlAttribute("Type")]
        public int Type { get; set; }

        [XmlArray("KeyboardTypeSetting")]
        [XmlArrayItem("KeyType")]
        public KeyType[] KeyboardTypeSetting { get; set; }
    }

    public sealed class KeyType
    {
        [XmlAttribute("Key")]
        public string Key { get; set; }
    }

    [XmlRoot(ElementName = "KeyMapMacroValue", Namespace = null)]
    public sealed class KeyMapMacroValue
    {
        [XmlArray("KeyMapMacroValueSetting")]
        [XmlArrayItem("KeyMapMacro")]
        public KeyMapMacro[] KeyMapMacroValueSetting { get; set; }
    }

    /// <summary>A key and the number of the macro it runs.</summary>
    public sealed class KeyMapMacro
    {
        [XmlAttribute("Key")]
        public string Key { get; set; }

        [XmlAttribute("MacroName")]
        public int MacroName { get; set; }
    }

    [XmlRoot(ElementName = "MacroKeyValue", Namespace = null)]
    public sealed class MacroKeyValue
    {
        [XmlArray("MacroKeyValueSettingList")]
        [XmlArrayItem("MacroList")]
        public MacroList[] MacroKeyValueSettingList { get; set; }
    }

    /// <summary>One macro (1-10): whether it loops, whether it keeps the delays, and its key strokes.</summary>
    [XmlRoot(ElementName = "MacroList", Namespace = null)]
    public sealed class MacroList
    {
        [XmlAttribute("Name")]
        public int Name { get; set; }

        [XmlAttribute("Loop")]
        public int Loop { get; set; }

        [XmlAttribute("Delay")]
        public bool Delay { get; set; }

        [XmlArray("MacroKeySetting")]
        [XmlArrayItem("MacroKey")]
        public MacroKey[] MacroKeySetting { get; set; }
    }

    /// <summary>A key stroke: the key's name, down (1) or up (0), and the delay before it (ms).</summary>
    public sealed class MacroKey
    {
        [XmlAttribute("KeyValue")]
        public string KeyValue { get; set; }

        [XmlAttribute("KeyStatus")]
        public int KeyStatus { get; set; }

        [XmlAttribute("TimeDelay")]
        public int TimeDelay { get; set; }
    }

    /// <summary>Names one macro (0: all of them).</summary>
    [XmlRoot(ElementName = "MacroName", Namespace = null)]
    public sealed class MacroName
    {
        public MacroNameSetting MacroNameSetting { get; set; }
    }

    public sealed class MacroNameSetting
    {
        [XmlAttribute("MacroName")]
        public int MacroName { get; set; }
    }
}
