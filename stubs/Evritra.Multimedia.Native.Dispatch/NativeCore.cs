// Stand-in for the native core layer: the Quickshot hardware state and the link to the camera/audio service
// ("Rainbow"), which does not run here, so sends to it fail with -1.
namespace Evritra.Multimedia.Native.Dispatch
{
    public class NativeCore
    {
        public string TestClrStr() => typeof(NativeCore).Assembly.FullName;

        public int SendDataToRainbowCamera(string payload) => -1;

        public int SendDataToRainbowAudio(string name, string payload) => -1;

        /// <summary>The Quickshot hardware (-1 absent, 0 present and off, 1 present and on): present and off, as nothing here turns it on.</summary>
        public int GetQuickshotState(ref int state)
        {
            state = 0;
            return 0;
        }
    }
}
