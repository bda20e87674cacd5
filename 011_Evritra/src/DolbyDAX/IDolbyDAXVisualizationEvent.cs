/*
 * Defines a COM callback, bound through IUnknown, that delivers visualization gains and
 * excitations as float arrays.
 */
namespace DolbyDAX
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// IUnknown binding uses vtable slots, so reordering methods breaks existing COM callers.
    /// </summary>
    [Guid("156AB8DE-D8FD-406E-910B-7ABC935F2E28"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDolbyDAXVisualizationEvent
    {
        void OnVisualizationChanged(float[] gains, float[] excitations);
    }
}
