// Stand-in for the framework's classic ETW provider (System.Diagnostics.Eventing.EventProvider and
// EventDescriptor in System.Core), which Mono does not have. There is no ETW here: the provider counts as
// enabled while System.Diagnostics.Trace has a listener, and each event is written to Trace as one line of its
// payload. It is compiled into the assembly that uses it (Mono resolves the type there), so the
// compiler's CS0436 about the framework's copy is expected.
namespace System.Diagnostics.Eventing
{
    public struct EventDescriptor
    {
        public EventDescriptor(int id, byte version, byte channel, byte level, byte opcode, int task, long keywords)
        {
            EventId = id;
        }

        public int EventId { get; }
    }

    public class EventProvider
    {
        private readonly Guid _providerGuid;

        public EventProvider(Guid providerGuid)
        {
            _providerGuid = providerGuid;
        }

        public bool IsEnabled() => Trace.Listeners.Count > 0;

        public bool WriteEvent(ref EventDescriptor eventDescriptor, params object[] eventPayload)
        {
            Trace.WriteLine(_providerGuid + " " + eventDescriptor.EventId + "\t" + string.Join("\t", eventPayload));
            return true;
        }
    }
}
