/*
 * Names the AC adapter modes, whose XmlEnum names equal the member names, and the AC versus DC
 * power states.
 */
namespace Evritra.Modern.Contracts.GameDetect
{
    using System.Xml.Serialization;

    public enum ACAdapterModeType
    {		
		[XmlEnum(Name = "None")]		
		None = 0,		
		[XmlEnum(Name = "Limited")]		
		Limited = 1,		
		[XmlEnum(Name = "Full")]		
		Full = 2
    }
	
	public enum ACDC_STATE
	{
		AC_MODE = 0,
		DC_MODE = 1,
	}
}
