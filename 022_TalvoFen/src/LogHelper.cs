/*
 * Buffers timestamped log lines in a shared list and drains them to a file from one background
 * task, which the first accepted write starts. The task peeks at the head entry, writes and
 * flushes it, then removes it, and sleeps 100 ms whenever the list is empty. All list access and
 * every change to m_Task happen under m_Lock. If the task throws, it disposes the writer and
 * clears m_Task, so the next WriteLog starts a new one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalvoFen
{
    public class LogHelper
    {
        /// <summary>
        /// Off by default; while false, WriteLog drops every message and never starts the drain
        /// task.
        /// </summary>
        public static bool isWriteLog = false;

        public static Task m_Task = null;
        private static List<string> m_Data = new List<string>();
        private static readonly object m_Lock = new object();

        public static void WriteLog(string strLogContent)
        {
            if (isWriteLog == false)
            {
                return;
            }
            lock (m_Lock)
            {
            // Null or empty text is not queued, but the call can still start the drain task.
            if ((!String.IsNullOrEmpty(strLogContent)))
            {
                // Each line gets an HH:mm:ss_fff prefix and a tab, for example
                // "14:05:09_123\tmessage".
                m_Data.Add(DateTime.Now.ToString("HH:mm:ss_fff") + "\t" + strLogContent);
            }
            // The check and the assignment share the lock, so concurrent callers start at most one
            // drain task.
            if (m_Task == null)
            {
                m_Task = Task.Run(async () =>
                {
                    System.IO.StreamWriter _stream = null;
                    try
                    {
                        string strAppPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Evritra\ImController\PluginData\TalvoFen";
                        if (System.IO.Directory.Exists(strAppPath) == false)
                        {
                            System.IO.Directory.CreateDirectory(strAppPath);
                        }
                        // Opened in append mode, so the file grows across runs.
                        _stream = new System.IO.StreamWriter(strAppPath + @"\CameraDebugLog.txt", true);
                        while (true)
                        {
                            string strContent = null;
                            lock (m_Lock)
                            {
                                if (m_Data.Count > 0)
                                {
                                    // The entry is only peeked here, so it stays queued until it
                                    // has been written and flushed. If the write throws, it
                                    // remains for the next task.
                                    strContent = m_Data[0];
                                }
                            }
                            if (strContent != null)
                            {
                                _stream.WriteLine(strContent);
                                _stream.Flush();
                                lock (m_Lock)
                                {
                                    m_Data.RemoveAt(0);
                                }
                            }
                            else
                            {
                                await Task.Delay(100);
                            }
                        }
                    }
                    catch
                    {
                        if (_stream != null)
                        {
                            _stream.Dispose();
                        }
                        lock (m_Lock)
                        {
                            // Clearing this under the lock lets a later WriteLog start a fresh
                            // writer.
                            m_Task = null;
                        }
                    }
                });
            }
            }
        }
    }
}
