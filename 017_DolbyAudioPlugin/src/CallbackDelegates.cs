namespace DolbyAudioPlugin
{
    /// <summary>Called by the event monitor when the audio optimization changes.</summary>
    public delegate void CallbackDelegateOptimization();

    /// <summary>Called by the event monitor when the audio device changes.</summary>
    public delegate void CallbackDelegateDeviceChange();
}
