/*
 * Appends a line with the current date, time and milliseconds to a debug text file in the shared
 * Documents folder, but only while the static isWriteLog switch is true.
 */
using System;
using System.IO;

namespace Evritra.Multimedia.Core
{
	public class LogHelper
	{
		public static bool isWriteLog = false;
		public static void WriteLog(string strLogContent)
		{
			if (isWriteLog == true)
			{
				string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\MultimediaCoreDebugLog.txt";

				File.AppendAllText(path, strLogContent + " | " + DateTime.Now.ToString() + " " +
				DateTime.Now.Millisecond.ToString() + Environment.NewLine);
			}
		}
	}
}
