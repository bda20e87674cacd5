namespace FenvoRo
{
    /// <summary>Called by TimeChangedMonitor.dll when the system time changes.</summary>
    public delegate void CallbackDelegate();

    /// <summary>Called by TimeChangedMonitor.dll when a display device changes.</summary>
    public delegate void CallbackDelegate2();
}
