// Stand-in for the native core layer: the Quickshot hardware state and the link to the camera/audio service
// ("Rainbow"), which does not run here, so sends to it fail with -1.
namespace Evritra.Multimedia.Native.Dispatch
{
    public class NativeCore
    {
        /// <summary>The Quickshot hardware: -1 absent, 0 present and off, 1 present and on.</summary>
        public static int QuickshotState = 0;

        public string TestClrStr() => typeof(NativeCore).Assembly.FullName;

        public int SendDataToRainbowCamera(string payload) => -1;

        public int SendDataToRainbowAudio(string name, string payload) => -1;

        public int GetQuickshotState(ref int state)
        {
            if (QuickshotState < 0)
                return -1;
            state = QuickshotState;
            return 0;
        }
    }
}
