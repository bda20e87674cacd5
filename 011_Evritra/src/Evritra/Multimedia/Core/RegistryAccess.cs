/*
 * Wraps Windows registry access for a chosen hive and view (32-bit, 64-bit or default), opening
 * the base key on each call. Every method catches its own exceptions and reports failure through
 * its return value: false for key checks and writes, -1 for integer reads and "NULL" for string reads.
 */
using System;

using Microsoft.Win32;

namespace Evritra.Multimedia.Core
{
	public static class RegistryAccess
	{
		/// <summary>
		/// True only when the subkey opens; an error such as denied access counts the same as a
		/// missing key.
		/// </summary>
		public static Boolean IsKeyExists(RegistryHive hive, RegistryView view, String keyPath)
		{
			Boolean result = false;
			try
			{
				using (RegistryKey rk = RegistryKey.OpenBaseKey(hive, view))
				using (RegistryKey subKey = rk.OpenSubKey(keyPath))
				{
					if (subKey != null)
					{
						result = true;
					}
				}
			}
			catch (Exception)
			{ }

			return result;
		}

		public static String GetString(RegistryHive hive, RegistryView view, String keyPath, String name)
		{
			String result = "NULL";
			try
			{
				using (RegistryKey rk = RegistryKey.OpenBaseKey(hive, view))
				using (RegistryKey subKey1 = rk.OpenSubKey(keyPath))
				{
					result = (String)subKey1.GetValue(name);
				}
			}
			catch (Exception)
			{
				result = "NULL";
			}
			return result;
		}

		public static Boolean SetString(RegistryHive hive, RegistryView view, String keyPath, String name, String data)
		{
			Boolean result = false;
			try
			{
				using (RegistryKey rk = RegistryKey.OpenBaseKey(hive, view))
				// CreateSubKey opens the key or creates it along with any missing parent keys, so
				// a write also works when the path does not exist yet.
				using (RegistryKey subKey = rk.CreateSubKey(keyPath))
				{
					subKey.SetValue(name, data);
				}
				result = true;
			}
			catch (Exception)
			{ }
			return result;
		}

		public static Int32 GetInt(RegistryHive hive, RegistryView view, String keyPath, String name)
		{
			// -1 stays the result when the key or value is missing or the value is not a DWORD, so
			// a caller that compares with 1 treats all of these as not set.
			Int32 result = -1;
			try
			{
				using (RegistryKey rk = RegistryKey.OpenBaseKey(hive, view))
				using (RegistryKey subKey1 = rk.OpenSubKey(keyPath))
				{
					result = (Int32)subKey1.GetValue(name);
				}
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Stores data as a DWORD because it is an Int32, and returns true only after SetValue
		/// succeeds; the subkey is disposed through using and the base key is closed.
		/// </summary>
		public static Boolean SetInt(RegistryHive hive, RegistryView view, String keyPath, String name, Int32 data)
		{
			Boolean result = false;
			try
			{
				RegistryKey rk = RegistryKey.OpenBaseKey(hive, view);
				if (rk != null)
				{
					using (RegistryKey subKey = rk.CreateSubKey(keyPath))
					{
						if (subKey != null)
						{
							subKey.SetValue(name, data);
							result = true;
							subKey.Close();
						}

					}
					rk.Close();
				}
			}
			catch (Exception)
			{}
			return result;
		}
	}
}
