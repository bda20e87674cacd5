// Stand-in for the native audio and Dolby layer: this machine has no Dolby endpoint, so the Dolby calls fail
// with -1 and leave their arguments alone, and the default audio endpoints have no provider.
namespace Evritra.Multimedia.Native.Dispatch
{
    public class NativeAudio
    {
        public string GetDefaultMicrophoneProvider() => string.Empty;

        public string GetDefaultSpeakerProvider() => string.Empty;
    }

    public class NativeDolby
    {
        public int GetDolbyDS1Version(ref int ver3, ref int ver2, ref int ver1, ref int ver0) => -1;

        public int GetPcee3sMode(ref int mode) => -1;

        public int SetPcee3sMode(int mode) => -1;

        public int IsRealtekInterfaceSupported(ref int supported) => -1;

        public int IsConexantInterfaceSupported(ref int supported) => -1;
    }
}
