// Stand-in for the maker's multimedia core settings: coreinfo.xml, key/value groups in the MmDictionary shape
// (for example the internal camera names under keys Front*/Rear*).
using System.Xml.Serialization;
using Evritra.Multimedia.CoreTypes.GenericTypes;

namespace Evritra.Multimedia.Core.CoreSettings
{
    [XmlRoot("CoreInfo")]
    public class CoreInfo : MmDictionary
    {
    }
}
