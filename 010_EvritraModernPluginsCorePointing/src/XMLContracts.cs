/*
 * Enums that set the XML text for capability, error-code, boolean and on/off values through
 * XmlEnum, so XmlSerializer writes "no capability" for ErrorCodeType.NoCapability. XMLType selects
 * which field XMLValue formats.
 */
using System;
using System.Xml.Serialization;

namespace Evritra.Modern.Plugins.Core.PointingDeviceContracts
{
    [Flags]
    public enum CapabilitiesType
    {
        [XmlEnum("None")]
        None,
        [XmlEnum("2BCP")]
        TwoBCP = 0x0001,
        [XmlEnum("3Plus2BCP")]
        ThreePlusTwoBCP = 0x0002,
        /// <summary>
        /// FiveBCP has the value 3, the same bits as TwoBCP combined with ThreePlusTwoBCP, so
        /// HasFlag(TwoBCP) is true for FiveBCP.
        /// </summary>
        [XmlEnum("5BCP")]
        FiveBCP = 0x0003
    }

    public enum ErrorCodeType
    {
        Success,
        [XmlEnum("failure")]
        Failure,
        [XmlEnum("no capability")]
        NoCapability,
        [XmlEnum("read only")]
        ReadOnly,
        [XmlEnum("invalid option")]
        InvalidOption,
        [XmlEnum("unknown")]
        Unknown
    }

    public enum XMLBoolean
    {
        [XmlEnum("False")]
        False,
        [XmlEnum("True")]
        True
    }

    [Flags]
    public enum XMLErrorCodeType
    {
        [XmlEnum("True")]
        True,
        [XmlEnum("False")]
        False,
        [XmlEnum("NoCapability")]
        NoCapability
    }

    public enum XMLOnOff
    {
        [XmlEnum("On")]
        On,
        [XmlEnum("Off")]
        Off
    }

    public enum XMLType
    {
        BOOLEAN,
        ONOFF,
        INT,
        DOUBLE,
        STRING
    }
}
