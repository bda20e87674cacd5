/*
 * Reads and writes lists of power plan settings as XML, using one XmlSerializer for PowerPlanInfo
 * and converting between its PowerPlan entries and NewPowerPlanSettings. LoadFile deserializes a
 * file and copies each plan's name, AC timeouts, CPU speed and brightness into a new settings
 * object. SaveTo builds a version "2.0" PowerPlanInfo from such a list and writes it to the file.
 * Only AC values are carried in either direction.
 */
using Evritra.Modern.Contracts.PowerProfile;
using Evritra.Modern.Plugins.ThinkDPMPlugin;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

internal class DPMSettingXml
{
	/// <summary>
	/// Any exception while opening or reading is caught, including a null root or plan list. The
	/// caller then gets the plans converted before the failure, or an empty list, and never sees
	/// the exception.
	/// </summary>
	public List<NewPowerPlanSettings> LoadFile(string strFileName)
	{
		NewPowerPlanSettings newPowerPlanSettings;
		List<NewPowerPlanSettings> list = new List<NewPowerPlanSettings>();
		FileStream file = null;
		XmlReader xmlReader = null;
        try
        {
            var xmlSerializer = new XmlSerializer(typeof(PowerPlanInfo));
            file = new FileStream(strFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            XmlTextReader xmlTextReader = new XmlTextReader(file);
            // With no resolver set, external resources referenced by the file are not fetched
            // while it is parsed.
            xmlTextReader.XmlResolver = null;
            xmlReader = xmlTextReader;
            PowerPlanInfo powerPlanInfo = xmlSerializer.Deserialize(xmlReader) as PowerPlanInfo;
            foreach (var powerPlan in powerPlanInfo.PowerPlanList)
            {
                newPowerPlanSettings = new NewPowerPlanSettings();
                newPowerPlanSettings.strPlanName = powerPlan.Name;
                // An element missing from the file comes back as null, and GetValueOrDefault turns
                // it into 0. So a plan without SuspendTimeout_AC loads with a timeout of 0
                // minutes.
                newPowerPlanSettings.powerSettings.iSuspendTimeoutMinutesAC = powerPlan.SuspendTimeout_AC.GetValueOrDefault();
                newPowerPlanSettings.powerSettings.iHddTimeoutMinutesAC = powerPlan.HDDTimeout_AC.GetValueOrDefault();
                newPowerPlanSettings.powerSettings.iVideoTimeoutMinutesAC = powerPlan.VideoTimeout_AC.GetValueOrDefault();
                newPowerPlanSettings.powerSettings.iHiberTimeoutMinutesAC = powerPlan.HiberTimeout_AC.GetValueOrDefault();
                // The stored number becomes the CpuSpeedType value with the same underlying
                // number.
                newPowerPlanSettings.cpuSpeed = (CpuSpeedType)powerPlan.CpuSpeed_AC.GetValueOrDefault();
                newPowerPlanSettings.iBrightness = powerPlan.Bright_AC.GetValueOrDefault();
                list.Add(newPowerPlanSettings);
            }
        }
		catch (Exception exception)
		{
		}
		finally
		{
			if (file != null)
			{
				file.Dispose();
			}
			if (xmlReader != null)
			{
				xmlReader.Dispose();
			}
		}
		return list;
	}
	/// <summary>
	/// Unlike LoadFile, this method lets exceptions reach the caller; the finally block only closes
	/// the writer. StreamWriter replaces the contents of an existing file.
	/// </summary>
	public void SaveTo(List<NewPowerPlanSettings> planList, string strFileName)
	{
		PowerPlan powerPlan;
		NewPowerPlanSettings newPowerPlanSetting;
		TextWriter streamWriter = null;
		try
		{
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(PowerPlanInfo));
			PowerPlanInfo powerPlanInfo = new PowerPlanInfo()
			{
				Version = "2.0"
			};
			foreach (NewPowerPlanSettings planList1 in planList)
			{
				powerPlan = new PowerPlan()
				{
					Name = planList1.strPlanName,
					SuspendTimeout_AC = new uint?(planList1.powerSettings.iSuspendTimeoutMinutesAC),
					HiberTimeout_AC = new uint?(planList1.powerSettings.iHiberTimeoutMinutesAC),
					HDDTimeout_AC = new uint?(planList1.powerSettings.iHddTimeoutMinutesAC),
					VideoTimeout_AC = new uint?(planList1.powerSettings.iVideoTimeoutMinutesAC),
					CpuSpeed_AC = new uint?((uint)planList1.cpuSpeed),
					Bright_AC = new uint?((uint)planList1.iBrightness)
				};
				powerPlanInfo.PowerPlanList.Add(powerPlan);
			}
			streamWriter = new StreamWriter(strFileName);
			xmlSerializer.Serialize(streamWriter, powerPlanInfo);
		}
		finally
		{
			if (streamWriter != null)
			{
				streamWriter.Dispose();
			}
		}
	}
}
