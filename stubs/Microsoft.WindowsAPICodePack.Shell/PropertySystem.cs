/*
 * Stand-in for the Windows API Code Pack's shell property system: a window's shell properties (on Windows the
 * shell's property store of the window's handle). It keeps the values set per window and key.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    /// <summary>A shell property's key: its format id and property id.</summary>
    public struct PropertyKey
    {
        public PropertyKey(Guid formatId, int propertyId)
        {
            FormatId = formatId;
            PropertyId = propertyId;
        }

        public Guid FormatId { get; }

        public int PropertyId { get; }
    }

    public static class WindowProperties
    {
        private static readonly ConditionalWeakTable<Window, Dictionary<PropertyKey, string>> _values = new ConditionalWeakTable<Window, Dictionary<PropertyKey, string>>();

        public static void SetWindowProperty(Window window, PropertyKey propKey, string value)
        {
            if (window == null)
                throw new ArgumentNullException(nameof(window));
            _values.GetOrCreateValue(window)[propKey] = value;
        }
    }
}
