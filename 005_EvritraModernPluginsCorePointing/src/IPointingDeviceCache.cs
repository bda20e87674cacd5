/*
 * Disposable contract for writing, reading and deleting a cache, each reporting success as a bool.
 */
using System;

namespace Evritra.Modern.Plugins.Core.PointingDevicesPlugin
{
    internal interface IPointingDeviceCache:IDisposable
    {
        bool WriteCache();
        bool ReadCache();
        bool DeleteCache();
    }
}
