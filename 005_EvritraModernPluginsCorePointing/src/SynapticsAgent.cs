using System;
using System.Runtime.InteropServices;
using System.Threading;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.Core.PointingDevicesPlugin
{
    enum SynAPIProperty
    {
        SP_First = 0x10000000,
        SP_Version = (SP_First + 1),
        SP_SynComDllVersion = (SP_First + 1),
        SP_MaxDevices = (SP_First + 2),
        SP_DevicesPresent = (SP_First + 3),
        SP_DriverVersion = (SP_First + 4),
        SP_RequiredDriverVersion = (SP_First + 5),
        SP_ForeignDevicesPresent = (SP_First + 6),
        SP_APILast = (SP_First + 0x100)
    }

    internal class SynapticsAgent : IPointingDevice,IDisposable
    {
        #region Variable declaration

        bool _IsSynapticsHeaderConstantChangeApply = false;
        bool _IsSynaptics = false;
        bool _IsElan = false;
        bool _Is5BCP = false;
        bool _Is3Plus2BCP = false;
        bool _Is2BCP = false;
        bool _Is3Plus3BCP = false;
        bool _IsPrecisionTouchPad = false;
        bool _IsInitialized = false;

        #endregion Variable declaration

        #region Inner methods

        void m_fnInitialize()
        {
            try
            {
                int nID = 0;
                int nVal = 0;
                int dwVersion = 0;
                System.Version version = new System.Version("19.0.0.0");

                if (GetDriverVersion(ref dwVersion))
                {
                    string dotNETVersion = "";

                    byte[] byteVersion = BitConverter.GetBytes(dwVersion);

                    Array.Reverse(byteVersion);

                    if (byteVersion.Length == 4)
                        dotNETVersion = byteVersion[0] + "." + byteVersion[1] + "." + byteVersion[2] + "." + byteVersion[3];

                    System.Version changedVersion = new System.Version("18.1.27.0");
                    System.Version synapticsVersion = new System.Version(dotNETVersion);

                    version = synapticsVersion;
                    _IsSynapticsHeaderConstantChangeApply = synapticsVersion.CompareTo(changedVersion) <= 0;
                }

                _IsSynaptics = SynapticsAPI.IsSynapticsPointingDevice();
                _IsElan = SynapticsAPI.IsElanPointingDevice();

                nID = 0;
                nVal = 0;

                // If it (_IsSynaptics) is 3+3 BCPs then the 3+2 BCP property will still be returned. There is a bug on
                // the 5BCP detection property such that on a 3+3 BCPs system, the property will also be returned.
                // Therefore, need to detect if consumer's system is 3+3 BCPs first then detect 5BCP if applicable.
                // X1 Tablet update older code need use this special handler, must be effect for X1 old code if Sync driver can't be updated.
                if (_IsSynaptics == true && _IsSynapticsHeaderConstantChangeApply == false)
                {
                    System.Version synaptics3Plus3BCPSupportedVersion = new System.Version("19.0.12.61");

                    if (version.CompareTo(synaptics3Plus3BCPSupportedVersion) >= 0)
                    {
                        nID = 0x100001DE;
                        nVal = 0;

                        SynapticsErrorCode err = SynapticsAPI.SynCplSettings(7u, ref nID, ref nVal, false);
                        if (err == SynapticsErrorCode.SCSE_OK /*ERROR_SUCCESS*/)
                        {
                            if (nVal == 1)  // If Synaptics OS driver supports 3+3BCP attribute and 3+3 BCPs detected
                            {
                                _Is3Plus3BCP = true;
                            }
                            else
                            {
                                _Is3Plus3BCP = false;
                            }

                            Logger.Log(Logger.LogSeverity.Info, "m_Is3Plus3BCP Detected.");
                        }
                    }
                }
                
                if (!_Is3Plus3BCP)
                {
                    //_Is3Plus3BCP would not be true if this is a system with 5BCP, hence the following code block will get executed
                    //See "if (_IsSynaptics && _IsSynapticsHeaderConstantChangeApply == false)" above 
                    SynapticsErrorCode status = SynapticsAPI.SynCplSettings(11u, ref nID, ref nVal, false);
                    if (status == SynapticsErrorCode.SCSE_OK /*ERROR_SUCCESS*/ && _IsSynaptics == true)
                    {
                        _Is5BCP = true;
                    }
                    else
                    {
                        nID = 0x100001C9;

                        if (_IsSynapticsHeaderConstantChangeApply == false && _IsSynaptics == true)
                            nID = 0x100001D0;

                        nVal = 0;

                        status = SynapticsAPI.SynCplSettings(7u, ref nID, ref nVal, false);
                        if (status == SynapticsErrorCode.SCSE_OK /*ERROR_SUCCESS*/)
                        {
                            _Is3Plus2BCP = (nVal == 0x10000 || nVal == 0x20000);
                            _Is2BCP = (nVal == 0);
                        }
                    }
                }
                
                nID = 0x100001E9;
                nVal = 0;
                SynapticsErrorCode error = SynapticsAPI.SynCplSettings(7u, ref nID, ref nVal, false);
                if (error == SynapticsErrorCode.SCSE_OK /*ERROR_SUCCESS*/)
                {
                    if (nVal == 0)
                        _IsPrecisionTouchPad = false;
                    else
                        _IsPrecisionTouchPad = true;

                    Logger.Log(Logger.LogSeverity.Info, "Precision TouchPad Supported.");
                }

                _IsInitialized = true;
            }
            catch (System.Exception ex)
            {
                _IsInitialized = false;
                Logger.Log(ex, "m_fnInitialize thrown exception.");
            }
        }

        void m_fnDeInitialze()
        {
        }
        
        public SynapticsAgent()
        {
            m_fnInitialize();
        }

        ~SynapticsAgent()
        {
        } 
        #endregion Inner methods

        #region IPointingDevice Members

        /// <summary>
        /// Get synaptics OS Driver version.
        /// </summary>
        /// <param name="dwVersion">Out Integer value</param>
        /// <returns>Bool value indicates success or failure/returns>
        public bool GetDriverVersion(ref int dwVersion)
        {
            bool status = false;

            int nVal = 0;
            int nID = (int)SynAPIProperty.SP_DriverVersion;

            SynapticsErrorCode err = SynapticsAPI.SynCplSettings(7u, 
                                                                ref nID, 
                                                                ref nVal, 
                                                                false);

            if (err == SynapticsErrorCode.SCSE_OK /*ERROR_SUCCESS*/)
            {
                dwVersion = nVal;
                status = true;
            }

            return status;
        }

        /// <summary>
        /// if there is a 5BCP or 3+2BCP button support
        /// </summary>
        /// <returns>Bool value indicates success or failure/returns>
        public bool CanUseTouchPad()
        {
            bool bValue = false;

            if (_Is3Plus2BCP || _Is5BCP
                || _Is2BCP
                || _Is3Plus3BCP)
            {
                if (!_IsPrecisionTouchPad)
                {
                    bValue = true;
                }
            }
            
            return bValue;
        }

        /// <summary>
        /// Check if system is supporting 5BCP
        /// </summary>
        /// <returns>Bool value indicates result/returns>
        public bool IsSystem5BCP()
        {
            bool bValue = false;

            if (_Is5BCP)
            {
                bValue = true;
            }

            return bValue;
        }

        /// <summary>
        /// Check if system is supporting 3+2BCP
        /// </summary>
        /// <returns>Bool value indicates result/returns>
        public bool IsSystem3Plus2BCP()
        {
            bool bValue = false;

            if (_Is3Plus2BCP)
            {
                bValue = true;
            }

            return bValue;
        }

        /// <summary>
        /// Check if system is supporting 2BCP
        /// </summary>
        /// <returns>Bool value indicates result/returns>
        public bool IsSystem2BCP()
        {
            bool bValue = false;

            if (_Is2BCP)
            {
                bValue = true;
            }

            return bValue;
        }

        /// <summary>
        /// Check if system is supporting 3+3BCP
        /// </summary>
        /// <returns>Bool value indicates result/returns>
        public bool IsSystem3Plus3BCP()
        {
            bool bValue = false;

            if (_Is3Plus3BCP)
            {
                bValue = true;
            }

            return bValue;
        }
        /// <summary>
        /// Check if system is supporting PT (Precision Touchpad)
        /// </summary>
        /// <returns>Bool value indicates result/returns>
        public bool IsPrecisionTouchPadPresent()
        {
            return _IsPrecisionTouchPad;
        }

        /// <summary>
        /// Get TouchPad status
        /// </summary>
        /// <returns>Bool value indicates success or failure</returns>
        public bool GetTouchPad(ref int dwStatus)
        {
            int nValue = 0;
            int nID = 0x10000171;

            bool bError = SynapticsAPI.SynCplSettings(7u, ref nID, ref nValue, false) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;

            if (nValue == 0)
            {
                dwStatus = (int)SPITouchPadStatusCode.TOUCHPAD_ENABLE;
                return bError;
            }

            dwStatus = (int)SPITouchPadStatusCode.TOUCHPAD_DISABLE;
            return bError;
        }

        private bool EnableTouchpad(int bEnable)
        {
            bool bResult = false;
            int nValue = 0;
            int nID = 1;

            if (bEnable == (int)SPITouchPadAction.TOUCHPAD_ON)
            {
                nID = 7;
                bResult = SynapticsAPI.SynCplSettings(3u, ref nID, ref nValue, true) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;
                if (!bResult)
                    return bResult;

                nID = 8;
                bResult = SynapticsAPI.SynCplSettings(3u, ref nID, ref nValue, true) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;
                if (!bResult)
                    return bResult;

                nID = 9;
                bResult = SynapticsAPI.SynCplSettings(3u, ref nID, ref nValue, true) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;
                if (!bResult)
                    return bResult;
            }

            nID = 1;
            bResult = SynapticsAPI.SynCplSettings((uint)(bEnable == (int)SPITouchPadAction.TOUCHPAD_ON ? 4 : 3),
                                                                                                         ref nID, ref nValue, true) !=
                                                                                                             SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;

            return bResult;
        }

        /// <summary>
        /// Opens the named event that tells Evritra Settings a pointing device is being temporarily disabled. This is a
        /// nested call part of SetTouchPad().
        /// </summary>
        /// <returns>signal object which represents an event signaled to Evritra Settings</returns>
        private EventWaitHandle OpenEvritraSettingsSetCommandEvent()
        {
            EventWaitHandle ewh = null;
            try
            {
                ewh = new EventWaitHandle(false, EventResetMode.AutoReset, "Global\\LenvoSettings_PointingDevice_SetCommandEvent");
                Logger.Log(Logger.LogSeverity.Info, "Evritra Settings Return New Temp Reverse Sync Disable Notification Nested Call.");
            }
            catch (Exception)
            {

            }
            return ewh;
        }

        private void CloseEvritraSettingsSetCommandEvent(EventWaitHandle ewh)
        {
            try
            {
                if (ewh != null)
                {
                    ewh.Close();
                    ewh = null;
                    Logger.Log(Logger.LogSeverity.Info, "Evritra Settings Close Temp Disable Notification.");
                }
            }
            catch
            {
                Logger.Log(Logger.LogSeverity.Info, "Exception Occurred: Evritra Settings Set Temp Disable Notification.");
            }
        }

        /// <summary>
        /// Set TouchPad status
        /// </summary>
        /// <param name="dwStatus">Status enum</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool SetTouchPad(int dwStatus)
        {
            bool bResult = false;
            EventWaitHandle notificationHandle = null;

            if (dwStatus == (int)SPITouchPadStatusCode.TOUCHPAD_DISABLE)
            {//disable event to avoid Evritra settings got enable notification and re-enable PT and TP again.
                notificationHandle = OpenEvritraSettingsSetCommandEvent();
                int dwEnable = 1;
                bResult = EnableTrackPoint(dwEnable);
                CloseEvritraSettingsSetCommandEvent(notificationHandle);

                if (!bResult)
                    return bResult;
            }

            bResult = EnableTouchpad(dwStatus);

            return bResult;
        }

        /// <summary>
        /// Get BIOS setting for TouchPad status
        /// </summary>
        /// <returns>Bool value indicates success or failure</returns>
        public bool GetTouchPadBIOSStatus(ref int dwStatus)
        {
            bool bResult = false;

            int nValue = 0;
            int nID = 0x010001BF;

            bResult = SynapticsAPI.SynCplSettings(7u, ref nID, ref nValue, false) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;
            if (nValue == 0 && bResult)
                dwStatus = (int)SPITouchPadStatusCode.TOUCHPAD_ENABLE;
            else
                dwStatus = (int)SPITouchPadStatusCode.TOUCHPAD_DISABLE;

            return bResult;
        }

        /// <summary>
        /// Get Touchpad Speed 
        /// </summary>
        /// <param name="nSpeed">Speed value</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool GetTouchPadSpeed(ref int dwSpeed)
        {
            int nValue = 0;
            int nID = 0x0100031C;

            bool bResult = SynapticsAPI.SynCplSettings(7u, ref nID, ref nValue, false) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;

            dwSpeed = (nValue - 0x70) / 0x10;
            return bResult;
        }

        /// <summary>
        /// Set Touchpad speed
        /// </summary>
        /// <param name="dwSpeed">speed value</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool SetTouchPadSpeed(int dwSpeed)
        {
            int nValue = 0;
            int nID = 0x0100031C;
            
            nValue = dwSpeed * 0x10 + 0x70;
            bool bResult = SynapticsAPI.SynCplSettings(8u, ref nID, ref nValue, true) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;

            return bResult;
        }

        /// <summary>
        /// Get TouchPad speed Maximum
        /// </summary>
        /// <param name="dwSpeedMax">Out value stands for Speed Max</param>
        /// <returns>Bool value indicates success or failure</returns> 
        public bool GetTouchPadMaxSpeed(ref int dwSpeedMax)
        {
            dwSpeedMax = 0x12;
            return true;
        }

        /// <summary>
        /// Get TouchPad speed Minimum
        /// </summary>
        /// <param name="dwSpeedMin">Out value stands for Speed Min</param>
        /// <returns>Bool value indicates success or failure</returns> 
        public bool GetTouchPadMinSpeed(ref int dwSpeedMin)
        {
            dwSpeedMin = 0;
            return true;
        }

        public bool GetTopButton(ref int dwStatus)
        {
            bool bResult = false;

            int nValue = 0;
            int nID = 0x100001CC;

            if (_Is5BCP)
            {
                bResult = SynapticsAPI.SynCplSettings(7u, ref nID, ref nValue, false) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;
            }

            dwStatus = nValue;
            return bResult;
        }

        public bool SetTopButton(int dwStatus)
        {
            bool bResult = false;

            int nValue = dwStatus;
            int nID = 0x100001CC;

            if (_Is5BCP)
            {
                bResult = SynapticsAPI.SynCplSettings(8u, ref nID, ref nValue, true) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;
            }

            dwStatus = nValue;
            return bResult;
        }

        /// <summary>
        /// Get Button Bottom
        /// </summary>
        /// <param name="dwStatus">Status enum</param>
        /// <returns>Bool value indicates success or failure</returns> 
        public bool GetBottomButton(ref int dwStatus)
        {
            bool bResult = false;

            int nValue = 0;
            int nID = 0x100001CD;

            bResult = SynapticsAPI.SynCplSettings(7u, ref nID, ref nValue, false) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;
            
            dwStatus = nValue;

            return bResult;
        }

        /// <summary>
        /// Set Bottom Button
        /// </summary>
        /// <param name="dwStatus">Status enum</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool SetBottomButton(int dwStatus)
        {
            int nValue = dwStatus;
            int nID = 0x100001CD;

            bool bResult = SynapticsAPI.SynCplSettings(8u, ref nID, ref nValue, true) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;

            dwStatus = nValue;
            return bResult;
        }

        /// <summary>
        /// Get TouchPad Large Zone
        /// </summary>
        /// <param name="dwStatus">Status enum</param>
        /// <returns>Bool value indicates success or failure</returns> 
        public bool GetTouchPadLargeZone(ref int dwStatus)
        {
            int nValue = 0;
            int nID = 2;

            bool bResult = SynapticsAPI.SynCplSettings(12u, ref nID, ref nValue, false) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;

            dwStatus = nValue;
            return bResult;
        }

        /// <summary>
        /// Set TouchPad Large Zone
        /// </summary>
        /// <param name="dwStatus">Status enum</param>
        /// <returns>Bool value indicates success or failure</returns> 
        public bool SetTouchPadLargeZone(int dwStatus)
        {
            int nValue = 0;
            int nID = 2;

            bool bResult = SynapticsAPI.SynCplSettings((uint)(dwStatus == (int)SPITouchPadStatusCode.TOUCHPAD_ENABLE ? 4 : 3), 
                                                                                                                       ref nID, 
                                                                                                                       ref nValue, 
                                                                                                                       true) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;

            return bResult;
        }

        /// <summary>
        /// Get TrackPoint status
        /// </summary>
        /// <param name="dwStatus">Status enum</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool GetTrackPoint(ref int dwStatus)
        {
            int nValue = 0;
                int nID = 0x10000171;

            bool bResult = SynapticsAPI.SynCplSettings(9u, ref nID, ref nValue, false) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;

            if (bResult == true)
            {
                if (nValue == 0)
                    dwStatus = (int)SPITouchPadStatusCode.TOUCHPAD_ENABLE;
                else
                    dwStatus = (int)SPITouchPadStatusCode.TOUCHPAD_DISABLE;
            }

            return bResult;
        }

        private bool EnableTrackPoint(int dwEnable)
        {
            int nValue = 0;
            int nID = 5;

            bool bResult = SynapticsAPI.SynCplSettings((uint)(dwEnable == (int)SPITouchPadAction.TOUCHPAD_ON ? 4 : 3),
                                                                                                               ref nID, ref nValue, true) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;

            return bResult;
        }

        /// <summary>
        /// Set TrackPoint status
        /// </summary>
        /// <param name="dwEnable">Status enum</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool SetTrackPoint(int dwStatus)
        {
            bool bResult = false;
            if (dwStatus == (int)SPITouchPadStatusCode.TOUCHPAD_DISABLE)
            {
                if (!IsPrecisionTouchPadPresent())
                {
                    int dwEnable = 1;
                    bResult = EnableTouchpad(dwEnable);

                    if (!bResult)
                        return bResult;
                }
            }

            bResult = EnableTrackPoint(dwStatus);

            return bResult;
        }

        /// <summary>
        /// Get status of the BIOS save TrackPoint status
        /// </summary>
        /// <returns>Bool value indicates success or failure</returns>
        public bool GetTrackPointBIOSStatus(ref int dwStatus)
        {
            bool bResult = false;

            int nValue = 0;
            int nID = 0x010001BF;

            SynapticsErrorCode status = SynapticsAPI.SynCplSettings(9u, ref nID, ref nValue, false);
            if (status == SynapticsErrorCode.SCSE_DEVICE_NOT_FOUND)
            {
                dwStatus = (int)SPITouchPadStatusCode.TOUCHPAD_DISABLE;
                bResult = true;
            }
            else if (status == SynapticsErrorCode.SCSE_OK/*ERROR_SUCCESS*/)
            {
                if (nValue == 1)
                    dwStatus = (int)SPITouchPadStatusCode.TOUCHPAD_DISABLE;
                else
                    dwStatus = (int)SPITouchPadStatusCode.TOUCHPAD_ENABLE;
                bResult = true;
            }
            else
            {
                dwStatus = (int)SPITouchPadStatusCode.TOUCHPAD_DISABLE;
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Get TrackPoint speed
        /// </summary>
        /// <param name="dwSpeed">speed value</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool GetTrackPointSpeed(ref int dwSpeed)
        {
            int nValue = 0;
            int nID = 0x10000128;
            int nSpeedAPIMax = 0;

            GetTrackPointMaxSpeed(ref nSpeedAPIMax);

            bool bResult = SynapticsAPI.SynCplSettings(9u, ref nID, ref nValue, false) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;
            dwSpeed = nSpeedAPIMax - nValue;

            return bResult;
        }

        /// <summary>
        /// Set TrackPoint speed
        /// </summary>
        /// <param name="nSpeed">speed value</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool SetTrackPointSpeed(int dwSpeed)
        {
            int nValue = 0;
            int nID = 0x10000128;
            int nSpeedAPIMax = 0;

            GetTrackPointMaxSpeed(ref nSpeedAPIMax);

            nValue = nSpeedAPIMax - dwSpeed;
            bool bResult = SynapticsAPI.SynCplSettings(10u, ref nID, ref nValue, true) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;

            return bResult;
        }

        /// <summary>
        /// Get TrackPoint speed Maximum
        /// </summary>
        /// <param name="dwSpeedMax">Out value stands for speed max</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool GetTrackPointMaxSpeed(ref int dwSpeedMax)
        {
            dwSpeedMax = 8;
            return true;
        }

        /// <summary>
        /// Get TrackPoint speed Minimum
        /// </summary>
        /// <param name="dwSpeedMin">Out value stands for speed min</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool GetTrackPointMinSpeed(ref int dwSpeedMin)
        {
            dwSpeedMin = 0;
            return true;
        }

        /// <summary>
        /// Get Middle Button status
        /// </summary>
        /// <param name="dwStatus">Status enum</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool GetMiddleButton(ref int dwStatus)
        {
            bool bResult = false;
            int nValue = 0;
            int nID = 0;

            if (_Is5BCP)
            {
                nID = 6;

                bResult = SynapticsAPI.SynCplSettings(12u, ref nID, ref nValue, false) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;
            }
            else if (_Is2BCP || _Is3Plus2BCP ||_Is3Plus3BCP)
            {
                nID = 0x010001BE;

                bResult = SynapticsAPI.SynCplSettings(9u, ref nID, ref nValue, false) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;

                nValue = (nValue == 1) ? (int)SPITouchPadStatusCode.TOUCHPAD_DISABLE : (int)SPITouchPadStatusCode.TOUCHPAD_ENABLE;
            }

            dwStatus = nValue;
            return bResult;
        }

        /// <summary>
        /// Set Middle Button status
        /// </summary>
        /// <param name="dwStatus">Status enum</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool SetMiddleButton(int dwStatus)
        {
            int nValue = 0;
            int nID = 0;

            if (_Is5BCP) 
            {
                nID = 6;
            }
            else if (_Is2BCP || _Is3Plus2BCP || _Is3Plus3BCP)
            {
                nID = 0x010001BE;
            }

            bool bResult = SynapticsAPI.SynCplSettings((uint)(dwStatus == (int)SPITouchPadStatusCode.TOUCHPAD_ENABLE ? 4 : 3), 
                                                                                                                       ref nID, 
                                                                                                                       ref nValue, 
                                                                                                                       true) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;

            return bResult;
        }

        /// <summary>
        /// Get Middle Button action
        /// </summary>
        /// <param name="dwStatus">Status enum</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool GetMiddleButtonAction(ref int dwStatus)
        {
            bool bResult = false;

            int nValue = 0;
            int nID = 0x10000138;

            if (_Is2BCP || _Is3Plus2BCP || _Is3Plus3BCP)
            {
                bResult = SynapticsAPI.SynCplSettings(9u, ref nID, ref nValue, false) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;
            }

            dwStatus = nValue;
            return bResult;
        }

        /// <summary>
        /// Set Middle action
        /// </summary>
        /// <param name="dwStatus">Status enum</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool SetMiddleButtonAction(int dwStatus)
        {
            bool bResult = false;

            int nValue = 0;
            int nID = 0;

            if (_Is2BCP || _Is3Plus2BCP || _Is3Plus3BCP)
            {
                //All system will set "GB Enable" first
                nID = 0x010001BE;

                nValue = 0x00000000;

                bResult = SynapticsAPI.SynCplSettings(10u, ref nID, ref nValue, false) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;

                if (bResult)
                {
                    nID = 0x10000138;

                    nValue = dwStatus == (int)SPITouchPadStatusCode.TOUCHPAD_ENABLE ? 4 : 0;

                    bResult = SynapticsAPI.SynCplSettings(10u, ref nID, ref nValue, true) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;
                }
            }
            return bResult;
        }

        /// <summary>
        /// Get TrackPoint Larger Zone status
        /// </summary>
        /// <param name="dwStatus">Status enum</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool GetTrackPointLargerZone(ref int dwStatus)
        {
            bool bResult = false;

            int nValue = 0;
            int nID = 0;

            if (_Is5BCP)
            {
                nID = 7;

                bResult = SynapticsAPI.SynCplSettings(12u, ref nID, ref nValue, false) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;
            }

            dwStatus = nValue;
            return bResult;
        }

        /// <summary>
        /// Set TrackPoint Larger Zone status
        /// </summary>
        /// <param name="dwStatus">Status enum</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool SetTrackPointLargerZone(int dwStatus)
        {
            bool bResult = false;

            int nValue = 0;
            int nID = 0;

            if (_Is5BCP)
            {
                nID = 7;

                bResult = SynapticsAPI.SynCplSettings((uint)(dwStatus == (int)SPITouchPadStatusCode.TOUCHPAD_ENABLE ? 4 : 3), 
                                                                                                                      ref nID, 
                                                                                                                      ref nValue, 
                                                                                                                      true) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;
            }

            return bResult;
        }

        /// <summary>
        /// Get the status of ClassicMode
        /// </summary>
        /// <param name="dwStatus">Status enum</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool GetClassicMode(ref int dwStatus)
        {
            bool bResult = false;
            int nValue = 0;
            int nID = 9;

            if (_Is5BCP)
            {
                bResult = SynapticsAPI.SynCplSettings(12u, ref nID, ref nValue, false) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;
            }
            dwStatus = nValue;

            return bResult;
        }

        /// <summary>
        /// Set the status of ClassicMode
        /// </summary>
        /// <param name="dwStatus">Status enum</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool SetClassicMode(int dwStatus)
        {
            bool bResult = false;
            int nValue = 0;
            int nID = 9;

            if (_Is5BCP)
            {
                bResult = SynapticsAPI.SynCplSettings((uint)(dwStatus == (int)SPITouchPadStatusCode.TOUCHPAD_ENABLE ? 4 : 3), 
                                                                                                                      ref nID, 
                                                                                                                      ref nValue, 
                                                                                                                      true) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;
            }

            return bResult;
        }
        
        /// <summary>
        /// Get status of the FullMode
        /// </summary>
        /// <param name="dwStatus">Status enum</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool GetFullMode(ref int dwStatus)
        {
            bool bResult = false;
            int nValue = 0;
            int nID = 8;

            if (!_Is5BCP)
            {
                bResult = SynapticsAPI.SynCplSettings(12u, ref nID, ref nValue, false) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;
            }

            dwStatus = nValue;
            return bResult;
        }

        /// <summary>
        /// Set touchpad FullMode 
        /// </summary>
        /// <param name="dwStatus">Status enum</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool SetFullMode(int dwStatus)
        {
            bool bResult = false;
            int nValue = 0;
            int nID = 8;

            if (!_Is5BCP)
            {
                bResult = SynapticsAPI.SynCplSettings((uint)(dwStatus == (int)SPITouchPadStatusCode.TOUCHPAD_ENABLE ? 4 : 3), 
                                                                                                                      ref nID, 
                                                                                                                      ref nValue, 
                                                                                                                      true) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;
            }

            return bResult;
        }

        /// <summary>
        /// Get TouchPad ClickZone Reverse status
        /// </summary>
        /// <param name="dwStatus">Status enum</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool GetClickZoneReverse(ref int dwStatus)
        {
            bool bResult = false;

            int nValue = 0;
            int nID = 3;

            if (_Is5BCP || _Is3Plus2BCP || _Is3Plus3BCP || _Is2BCP)
            {
                bResult = SynapticsAPI.SynCplSettings(12u, ref nID, ref nValue, false) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;
            }

            dwStatus = nValue;
            return bResult;
        }

        /// <summary>
        /// Set TouchPad ClickZone Reverse status
        /// </summary>
        /// <param name="dwStatus">Status enum</param>
        /// <returns>Bool value indicates success or failure</returns>
        public bool SetClickZoneReverse(int dwStatus)
        {
            int nValue = 0;
            int nID = 0;
            nID = 3;

            bool bResult = SynapticsAPI.SynCplSettings((uint)(dwStatus == (int)SPITouchPadStatusCode.TOUCHPAD_ENABLE ? 4 : 3), 
                                                                                                                       ref nID, ref nValue, true) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/ ? false : true;

            return bResult;
        }

        /// <summary>
        /// Reset to default
        /// </summary>
        /// <returns>Bool value indicates success or failure</returns>
        public bool ResetToDefault()
        {
            int nValue = 0;
            int nID = 0;

            if (SynapticsAPI.SynCplSettings(5u, ref nID, ref nValue, true) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Open Pointing Device Advanced Settings
        /// </summary>
        /// <returns>Bool value indicates success or failure</returns>
        public bool LaunchAdvancedSettings()
        {
            int nValue = 0;
            int nID = 0;

            if (SynapticsAPI.SynCplSettings(2u, ref nID, ref nValue, false) != SynapticsErrorCode.SCSE_OK  /*ERROR_SUCCESS*/)
            {
                return false;
            }

            return true;
        }

        public void Dispose()
        {
            m_fnDeInitialze();
        }        

        #endregion IPointingDevice Members

        
    }
}
