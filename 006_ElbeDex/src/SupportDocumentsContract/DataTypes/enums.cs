namespace SupportDocumentsContract.DataTypes
{
    public enum RequestType
    {
        Help,
        Warranty
    }

    public enum Result
    {
        Success,
        Fail,
        Warning
    }
}
