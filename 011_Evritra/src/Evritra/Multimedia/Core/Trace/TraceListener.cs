/*
 * An EventListener that appends each event as one line to a per-day text file. The constructor
 * picks a trace folder under common or per-user application data, depending on whether the process
 * runs as system, and names the file by the current date. File output is turned on only if that
 * folder already exists. A one-slot semaphore serializes the writes.
 */
using System;
using System.IO;
using System.Diagnostics.Tracing;
using System.Threading;
using System.Diagnostics;

namespace Evritra.Multimedia.Core.Trace
{
    public sealed class TraceListener : EventListener
    {
        private string _fileName;
        private string _traceDir;
        private bool _trace = false;

        /// <summary>
        /// ffff prints four fractional-second digits, and the escaped colons print literally. The
        /// fields are separated by tabs.
        /// </summary>
        private string _format = "{0:yyyy-MM-dd HH\\:mm\\:ss\\:ffff}\tType: {1}\tId: {2}\t{3}";

        private SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1);

        public TraceListener()
        {
            if (CoreCommon.Instance.IsSystem())
            {
                _traceDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\lms\\trace";
                // The date is fixed when the listener is built, so a listener that stays alive
                // past midnight keeps writing to the earlier day's file.
                _fileName = _traceDir + "\\" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
            }
            else {
                _traceDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\lms\\trace";
                _fileName = _traceDir + "\\" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
            }
            InitTraceFile();
        }

        /// <summary>
        /// Never creates the directory: if it is missing, _trace stays false and every later event
        /// is dropped. A header line is written only when the file is new, so later runs on the
        /// same day append to the existing file.
        /// </summary>
        private void InitTraceFile()
        {
            try
            {
                if (Directory.Exists(_traceDir))
                {
                    if (!File.Exists(_fileName))
                    {
                        string line = "Trace file create: " + AppDomain.CurrentDomain.FriendlyName + " (" + DateTime.Now.ToString() + ")" + Environment.NewLine;
                        File.WriteAllText(_fileName, line);
                    }
                    _trace = true;
                }
            }
            catch (Exception ex)
            {
                _trace = false;
            }
        }
        /// <summary>
        /// If an append throws, one attempt is made to record the exception text in the same file,
        /// and a second failure is swallowed. The release in finally keeps one failed write from
        /// blocking later ones.
        /// </summary>
        private void WriteToFile(string traceEntry)
        {
            _semaphoreSlim.Wait();

            try
            {
                if (_trace)
                {
                    File.AppendAllText(_fileName, traceEntry + Environment.NewLine);
                }
            }
            catch (Exception e)
            {
                try
                {
                    if (_trace)
                    {
                        string errorEntry = e.Message + Environment.NewLine
                            + e.StackTrace + Environment.NewLine;
                        File.AppendAllText(_fileName, errorEntry);
                    }
                }
                catch(Exception ex)
                {
                }
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        #region overrides

        protected override void OnEventWritten(EventWrittenEventArgs eventData)
        {
            // Checking _trace first avoids formatting strings while output is off.
            if (!_trace) return;

            // Only Payload[0] is printed; TraceSource puts its whole prefixed message into that
            // single item.
            var str = String.Format(_format, DateTime.Now, eventData.Level, eventData.EventId, eventData.Payload[0]);
            WriteToFile(str);
        }

        /// <summary>
        /// Left empty, so nothing is enabled here. Events reach OnEventWritten only from sources
        /// that have been enabled with EnableEvents on this listener.
        /// </summary>
        protected override void OnEventSourceCreated(EventSource eventSource) { }
        #endregion
    }
}
