/*
 * Lists the error codes carried in a setting's errorCode attribute; their XmlEnum names equal the
 * member names. True is the zero value, which is also what a default ErrorCodeType holds.
 */
using System;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PointingDevice
{
    [Flags]
    public enum ErrorCodeType
    {
        [XmlEnum(ErrorCodeConstString.True)]
        True = 0x00,
        [XmlEnum(ErrorCodeConstString.False)]
        False = 0x01,
        [XmlEnum(ErrorCodeConstString.NoCapability)]
        NoCapability = 0x02,
    }

    internal static class ErrorCodeConstString
    {
        public const string True = "True";
        public const string False = "False";
        public const string NoCapability = "NoCapability";
    }
}
