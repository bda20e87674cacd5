namespace SecurityCenterContract.DataTypes
{
    public enum ProtectStatus
    {
        Unknown,
        Enabled,
        Disabled
    }

    public enum AntiVirusType
    {
        Unknown,
        WindowsDefender,
        McAfee,
        Other
    }

    public enum ProductType
    {
        Unknown,
        AntiVirus,
        Firewall
    }

    public enum LaunchAppStatus
    {
        Success,
        Fail
    }
}
