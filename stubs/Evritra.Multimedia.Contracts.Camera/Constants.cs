// Stand-in for the maker's camera contracts: the key names of the camera settings exchanged as MmDictionary.
namespace Evritra.Multimedia.Contracts.Camera
{
    public sealed class Constants
    {
        public static Constants Get { get; } = new Constants();

        public string IsDebug => "IsDebug";

        public string CameraBGBlurSupported => "CameraBGBlurSupported";

        public string CameraBGBlurEnabled => "CameraBGBlurEnabled";

        public string CameraBGBlurMode => "CameraBGBlurMode";

        public string ErrorCode => "ErrorCode";
    }
}
