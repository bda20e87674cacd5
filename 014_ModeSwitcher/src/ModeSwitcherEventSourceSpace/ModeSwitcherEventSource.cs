using System.Diagnostics.Tracing;
 

namespace ModeSwitcherEventSourceSpace
{
    /// <summary>
    /// Event Provider (individual opt-in approach) via EventSource class and
    /// collected via Event Tracing for Windows (ETW).
    /// </summary>
    [EventSource(Name = "ModeSwitcher-EventSource-Customized")]
    public sealed class ModeSwitcherEventSource : EventSource
    {
        public static ModeSwitcherEventSource Log = new ModeSwitcherEventSource();

        public class Keywords
        {

            public const EventKeywords Debug = (EventKeywords)1L;
           
        }

        [Event(eventId: 1, Keywords = Keywords.Debug)]
        public void DebugTrace(string Message)
        {
             
           
        }
        

    }
}
