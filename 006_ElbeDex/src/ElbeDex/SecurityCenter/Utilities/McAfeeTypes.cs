namespace ElbeDex.SecurityCenter.Utilities
{
    public enum McAfeeCallType
    {
        GetMcAfeeProtectionStatusPhase1,
        GetMcAfeeProtectionStatusPhase2,
        OpenWssInContext,
        LaunchMcAfeeBuy,
        UnregisterMcAfeeService
    }

    public enum McAfeeServiceStatusEnum
    {
        InitFailForSvcNotInstalled,
        RegisterSuccess,
        InitializeSuccess,
        InitFailForInternalError,
        RegisterFailForInternalError,
        InitFailForSdkNotTrusted
    }
}
