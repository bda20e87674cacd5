// Stand-in for the framework's classic ETW provider (System.Diagnostics.Eventing.EventProvider and
// EventDescriptor in System.Core), which Mono does not have. There is no ETW here: the provider counts as
// enabled while System.Diagnostics.Trace has a listener, and each event is written to Trace as one line of its
// string payload. It is compiled into the assembly that uses it (Mono resolves the type there), so the
// compiler's CS0436 about the framework's copy is expected.
using System.Runtime.InteropServices;

namespace System.Diagnostics.Eventing
{
    [StructLayout(LayoutKind.Sequential)]
    public struct EventDescriptor
    {
        public EventDescriptor(int id, byte version, byte channel, byte level, byte opcode, int task, long keywords)
        {
            EventId = id;
            Version = version;
            Channel = channel;
            Level = level;
            Opcode = opcode;
            Task = task;
            Keywords = keywords;
        }

        public int EventId { get; }

        public byte Version { get; }

        public byte Channel { get; }

        public byte Level { get; }

        public byte Opcode { get; }

        public int Task { get; }

        public long Keywords { get; }
    }

    public class EventProvider : IDisposable
    {
        private readonly Guid _providerGuid;

        public EventProvider(Guid providerGuid)
        {
            _providerGuid = providerGuid;
        }

        public bool IsEnabled() => Trace.Listeners.Count > 0;

        /// <summary>data points at dataCount descriptors {UInt64 pointer, UInt32 size, Int32 reserved} of UTF-16 strings.</summary>
        protected unsafe bool WriteEvent(ref EventDescriptor eventDescriptor, int dataCount, IntPtr data)
        {
            var fields = new string[dataCount];
            for (int i = 0; i < dataCount; i++)
            {
                byte* descriptor = (byte*)data + 16 * i;
                char* text = (char*)*(ulong*)descriptor;
                int chars = (int)(*(uint*)(descriptor + 8) / sizeof(char));
                fields[i] = chars > 0 ? new string(text, 0, chars - 1) : string.Empty;
            }
            Trace.WriteLine(_providerGuid + " " + eventDescriptor.EventId + "\t" + string.Join("\t", fields));
            return true;
        }

        public void Dispose()
        {
        }
    }
}
