/*
 * Writes trace lines as ETW events through a classic EventProvider registered under a fixed
 * provider GUID. TraceCore.Verbose is the entry point. The compiler supplies the calling member
 * and source path, the path is cut to its file name, and the call goes to EventWriteSimple with
 * the module name "PLUGINS". That method does nothing when no session has enabled the provider,
 * and otherwise writes event 125 through the provider's template writer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics.Tracing;
using System.Diagnostics.Eventing;

namespace Evritra.Multimedia.Core.Trace
{
    public static class ProviderEvritraMultimediaFramework
    {
        /// <summary>
        /// Created and registered when the class is first initialized; every write from this class
        /// goes through it.
        /// </summary>
        internal static EventProviderVersionTwo m_provider = new EventProviderVersionTwo(new Guid("3a8fd7d2-cab3-455d-a8e5-9e1741365feb"));

        /// <summary>
        /// The arguments are id, version, channel, level, opcode, task and keyword mask. In ETW
        /// terms level 5 is verbose and level 2 is error. Keyword bit 1 marks function entry and
        /// exit and bit 2 marks the rest, so a session can filter the two groups by keyword.
        /// </summary>
        private static EventDescriptor FunctionEntry = new EventDescriptor(101, 0, 0, 5, 0, 0, 0x0000000000000001);
        private static EventDescriptor FunctionExit = new EventDescriptor(102, 0, 0, 5, 0, 0, 0x0000000000000001);
        private static EventDescriptor InfoW = new EventDescriptor(103, 0, 0, 5, 0, 0, 0x0000000000000002);
        private static EventDescriptor ErrorW = new EventDescriptor(104, 0, 0, 2, 0, 0, 0x0000000000000002);
        private static EventDescriptor InfoA = new EventDescriptor(105, 0, 0, 5, 0, 0, 0x0000000000000002);
        private static EventDescriptor ErrorA = new EventDescriptor(106, 0, 0, 2, 0, 0, 0x0000000000000002);
        private static EventDescriptor WideStrInfo = new EventDescriptor(107, 0, 0, 5, 0, 0, 0x0000000000000002);
        private static EventDescriptor WideStrError = new EventDescriptor(108, 0, 0, 2, 0, 0, 0x0000000000000002);
        private static EventDescriptor AnsiStrInfo = new EventDescriptor(109, 0, 0, 5, 0, 0, 0x0000000000000002);
        private static EventDescriptor AnsiStrError = new EventDescriptor(110, 0, 0, 2, 0, 0, 0x0000000000000002);
        private static EventDescriptor HresultError = new EventDescriptor(111, 0, 0, 2, 0, 0, 0x0000000000000002);
        private static EventDescriptor LastError = new EventDescriptor(112, 0, 0, 2, 0, 0, 0x0000000000000002);
        private static EventDescriptor PointerInfo = new EventDescriptor(113, 0, 0, 5, 0, 0, 0x0000000000000002);
        private static EventDescriptor PointerError = new EventDescriptor(114, 0, 0, 2, 0, 0, 0x0000000000000002);
        private static EventDescriptor NumberInfo = new EventDescriptor(115, 0, 0, 5, 0, 0, 0x0000000000000002);
        private static EventDescriptor NumberError = new EventDescriptor(116, 0, 0, 2, 0, 0, 0x0000000000000002);
        private static EventDescriptor HexInfo = new EventDescriptor(117, 0, 0, 5, 0, 0, 0x0000000000000002);
        private static EventDescriptor HexError = new EventDescriptor(118, 0, 0, 2, 0, 0, 0x0000000000000002);
        private static EventDescriptor BoolInfo = new EventDescriptor(119, 0, 0, 5, 0, 0, 0x0000000000000002);
        private static EventDescriptor BoolError = new EventDescriptor(120, 0, 0, 2, 0, 0, 0x0000000000000002);
        private static EventDescriptor GuidInfo = new EventDescriptor(121, 0, 0, 5, 0, 0, 0x0000000000000002);
        private static EventDescriptor GuidError = new EventDescriptor(122, 0, 0, 2, 0, 0, 0x0000000000000002);
        private static EventDescriptor FloatInfo = new EventDescriptor(123, 0, 0, 5, 0, 0, 0x0000000000000002);
        private static EventDescriptor FloatError = new EventDescriptor(124, 0, 0, 2, 0, 0, 0x0000000000000002);
        /// <summary>
        /// Event 125 at verbose level with keyword 2: this is the event that EventWriteSimple
        /// writes.
        /// </summary>
        private static EventDescriptor Simple = new EventDescriptor(125, 0, 0, 5, 0, 0, 0x0000000000000002);
        /// <summary>
        /// IsEnabled() with no arguments checks whether any session has enabled the provider. When
        /// none has, the method returns true as though the write succeeded; otherwise it returns
        /// the template writer's result. Simple is passed by ref to match that writer's parameter.
        /// </summary>
        public static Boolean EventWriteSimple(string Module, string File, string Function, string Value) { if (!m_provider.IsEnabled()) return true; else return m_provider.TemplateTemplateNetSingle(ref Simple, Module, File, Function, Value); }
    }

    #region TraceSource

    /// <summary>
    /// A thin EventProvider subclass whose only constructor hands the provider GUID to the base
    /// class.
    /// </summary>
    internal class EventProviderVersionTwo : EventProvider
    {
        /// <summary>
        /// Explicit 16-byte layout with a 64-bit data pointer at offset 0, a 32-bit size at 8 and a
        /// reserved 32-bit word at 12, matching the native ETW event data descriptor.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 16)]
        struct EventData
        {
            [FieldOffset(0)]
            internal UInt64 DataPointer;
            [FieldOffset(8)]
            internal UInt32 Size;
            [FieldOffset(12)]
            internal Int32 Reserved;
        }

        internal EventProviderVersionTwo(Guid id) : base(id) { }

        /// <summary>
        /// Writes an event whose payload is four strings (module, file, function, value).
        /// </summary>
        internal bool TemplateTemplateNetSingle(ref EventDescriptor eventDescriptor, string Module, string File, string Function, string Value)
        {
            return WriteEvent(ref eventDescriptor, Module, File, Function, Value);
        }
    }

    #endregion

    public static class TraceCore
    {
        /// <summary>
        /// Path.GetFileName keeps only the last segment of the compile-time path, so a full build
        /// path ending in CameraDS.cs becomes "CameraDS.cs". Returns true when tracing is off, and
        /// otherwise the provider's write result.
        /// </summary>
        public static Boolean Verbose(string m, [CallerMemberName] string memberName = "?", [CallerFilePath] string srcFile = "?", [CallerLineNumber] int srcNum = 0)
            => ProviderEvritraMultimediaFramework.EventWriteSimple("PLUGINS", Path.GetFileName(srcFile), memberName, m);
    }
}
