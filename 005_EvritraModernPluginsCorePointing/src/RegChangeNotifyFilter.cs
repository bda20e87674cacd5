/*
 * Flag set of registry change kinds to watch, where values combine with bitwise OR.
 */
using System;
using Microsoft.Win32;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.Core.PointingDevicesPlugin
{
    [Flags]
    public enum RegChangeNotifyFilter
    {
        Key = 1,
        Attribute = 2,
        Value = 4,
        Security = 8
    }
}
