namespace IxvaVik
{
    /// <summary>
    /// Result codes of the BaseUtilityAPI wrappers. FAILED and SUCCESS are 0 and 1: a native
    /// result converted to a byte is cast onto this enum.
    /// </summary>
    public enum BaseUtilErrorCode
    {
        FAILED = 0,
        SUCCESS,
        DLL_NOT_FOUND,
        DLL_EXCEPTION,
        REGISTRY_PATH_NOT_FOUND,
        DLL_METHOD_NOT_FOUND,
    }
}
