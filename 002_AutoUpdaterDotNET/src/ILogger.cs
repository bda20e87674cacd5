namespace AutoUpdaterDotNET
{
    /// <summary>
    /// use to log
    /// </summary>
    public interface ILogger
    {
        void LoggerInfo(string message);
        void LoggerError(string message);
    }
}
