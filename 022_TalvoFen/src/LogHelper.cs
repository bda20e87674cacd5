using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalvoFen
{
    public class LogHelper
    {
        public static bool isWriteLog = false;

        public static Task m_Task = null;
        private static List<string> m_Data = new List<string>();

        public static void WriteLog(string strLogContent)
        {
            if (isWriteLog == false)
            {
                return;
            }
            if ((!String.IsNullOrEmpty(strLogContent)))
            {
                m_Data.Add(DateTime.Now.ToString("HH:mm:ss_fff") + "\t" + strLogContent);
            }
            if (m_Task == null)
            {
                m_Task = Task.Run(async () =>
                {
                    try
                    {
                        string strAppPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Evritra\ImController\PluginData\TalvoFen";
                        if (System.IO.Directory.Exists(strAppPath) == false)
                        {
                            System.IO.Directory.CreateDirectory(strAppPath);
                        }
                        System.IO.StreamWriter _stream = new System.IO.StreamWriter(strAppPath + @"\CameraDebugLog.txt", true);
                        while (true)
                        {
                            if (m_Data.Count > 0)
                            {
                                string strContent = m_Data[0];
                                _stream.WriteLine(strContent);
                                _stream.Flush();
                                m_Data.RemoveAt(0);
                            }
                            else
                            {
                                await Task.Delay(100);
                            }
                        }
                    }
                    catch
                    {
                    }
                });
            }
        }
    }
}
