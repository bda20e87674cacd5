namespace Evritra.Modern.Plugins.Core.PointingDevicesPlugin
{
    /// <summary>
    /// These enums define various error/execution codes.
    /// </summary>
    public enum BaseUtilErrorCode
    {
        FAILED = 0,	                                        // Used when GetTouchPadInfo fails
        SUCCESS,		                                    // Used when the functionality succeeded
        DLL_NOT_FOUND,	                                            // Used when the native DLL is not found
        DLL_EXCEPTION,	                                            // Used when some exception occurs in native DLL
    };
}
