/*
 * An EventSource with five methods, one per level from verbose to critical, each sending a single
 * string payload under its own event id. Each method prefixes the message with the managed thread
 * id, the source file name and line, and the calling member, which compiler attributes fill in. A
 * listener such as TraceListener receives that string as the first payload item.
 */
using System.IO;
using System.Diagnostics.Tracing;
using System.Threading;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Evritra.Multimedia.Core.Trace
{
    #region TraceSource

    public sealed class TraceSource : EventSource
    {
        /// <summary>
        /// A private field that holds the instance created when the type is first initialized.
        /// </summary>
        static TraceSource Trace = new TraceSource();

        /// <summary>
        /// The id passed to WriteEvent must equal the id in the Event attribute (1 through 5 here),
        /// because EventSource matches calls to its manifest by that id.
        /// </summary>
        [Event(1, Level = EventLevel.Verbose)]
        public void Verbose(string message, [CallerMemberName] string memberName = "?", [CallerFilePath] string srcFile = "?", [CallerLineNumber] int srcNum = 0)
        {
            int threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            WriteEvent(1, "[" + threadId + "][" + Path.GetFileName(srcFile) + "(" + srcNum + "): " + memberName + "] " + message);
        }
        [Event(2, Level = EventLevel.Informational)]
        public void Info(string message, [CallerMemberName] string memberName = "?", [CallerFilePath] string srcFile = "?", [CallerLineNumber] int srcNum = 0)
        {
            int threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            WriteEvent(2, "[" + threadId + "][" + Path.GetFileName(srcFile) + "(" + srcNum + "): " + memberName + "] " + message);
        }
        [Event(3, Level = EventLevel.Warning)]
        public void Warn(string message, [CallerMemberName] string memberName = "?", [CallerFilePath] string srcFile = "?", [CallerLineNumber] int srcNum = 0)
        {
            int threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            WriteEvent(3, "[" + threadId + "][" + Path.GetFileName(srcFile) + "(" + srcNum + "): " + memberName + "] " + message);
        }
        [Event(4, Level = EventLevel.Error)]
        public void Error(string message, [CallerMemberName] string memberName = "?", [CallerFilePath] string srcFile = "?", [CallerLineNumber] int srcNum = 0)
        {
            int threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            WriteEvent(4, "[" + threadId + "][" + Path.GetFileName(srcFile) + "(" + srcNum + "): " + memberName + "] " + message);
        }
        [Event(5, Level = EventLevel.Critical)]
        public void Critical(string message, [CallerMemberName] string memberName = "?", [CallerFilePath] string srcFile = "?", [CallerLineNumber] int srcNum = 0)
        {
            int threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            WriteEvent(5, "[" + threadId + "][" + Path.GetFileName(srcFile) + "(" + srcNum + "): " + memberName + "] " + message);
        }
    }
    #endregion
}
