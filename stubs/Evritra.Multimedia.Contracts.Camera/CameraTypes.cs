// Stand-in for the maker's camera contracts: camera locations and what the Windows Runtime tells of a camera.
namespace Evritra.Multimedia.Contracts.Camera
{
    public static class CameraTypes
    {
        /// <summary>Max stands for all locations. Back is the Windows Runtime's name for Rear.</summary>
        public enum CameraLocation
        {
            Front,
            Rear,
            Back = Rear,
            Max
        }

        public class CameraContext
        {
            public string FriendlyName { get; set; }

            public string SymbolicId { get; set; }

            public CameraLocation Location { get; set; }

            public ContrastInformation ContrastInfo { get; set; }

            public BrightnessInformation BrightnessInfo { get; set; }

            public ExposureInformation ExposureInfo { get; set; }
        }

        public class MediaControlInformation
        {
            public string FriendlyName { get; set; }

            public string Id { get; set; }

            public double Minimum { get; set; }

            public double Maximum { get; set; }

            public double Delta { get; set; }

            public double Default { get; set; }

            public bool AutoModeSupported { get; set; }
        }

        public class ContrastInformation : MediaControlInformation
        {
        }

        public class BrightnessInformation : MediaControlInformation
        {
        }

        public class ExposureInformation : MediaControlInformation
        {
        }

        public class CameraMediaControlContext
        {
            public string Option { get; set; }

            public bool State { get; set; }

            public double Value { get; set; }
        }
    }
}
