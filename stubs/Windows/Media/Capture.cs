// Stand-in for the Windows Runtime's media capture (Windows.Media.Capture, Windows.Media.Devices): a capture
// session on a video device and its controller. This machine's cameras report no contrast, brightness or
// exposure control, so those controls are unsupported: reads and writes fail and the range is empty.
using System;
using System.Threading.Tasks;
using Windows.Media.Devices;

namespace Windows.Media.Capture
{
    public enum StreamingCaptureMode
    {
        AudioAndVideo,
        Audio,
        Video
    }

    public enum PhotoCaptureSource
    {
        Auto,
        VideoPreview,
        Photo
    }

    public class MediaCaptureInitializationSettings
    {
        public string AudioDeviceId { get; set; }

        public string VideoDeviceId { get; set; }

        public StreamingCaptureMode StreamingCaptureMode { get; set; }

        public PhotoCaptureSource PhotoCaptureSource { get; set; }
    }

    public class MediaCapture : IDisposable
    {
        public VideoDeviceController VideoDeviceController { get; private set; }

        public Task InitializeAsync(MediaCaptureInitializationSettings settings)
        {
            VideoDeviceController = new VideoDeviceController();
            return Task.CompletedTask;
        }

        public void Dispose()
        {
        }
    }
}

namespace Windows.Media.Devices
{
    public class VideoDeviceController
    {
        public MediaDeviceControl Contrast { get; } = new MediaDeviceControl();

        public MediaDeviceControl Brightness { get; } = new MediaDeviceControl();

        public MediaDeviceControl Exposure { get; } = new MediaDeviceControl();
    }

    public class MediaDeviceControl
    {
        public MediaDeviceControlCapabilities Capabilities { get; } = new MediaDeviceControlCapabilities();

        public bool TryGetValue(out double value)
        {
            value = 0;
            return Capabilities.Supported;
        }

        public bool TrySetValue(double value) => Capabilities.Supported && value >= Capabilities.Min && value <= Capabilities.Max;

        public bool TrySetAuto(bool value) => Capabilities.AutoModeSupported;
    }

    public class MediaDeviceControlCapabilities
    {
        public bool Supported { get; internal set; }

        public double Min { get; internal set; }

        public double Max { get; internal set; }

        public double Step { get; internal set; }

        public double Default { get; internal set; }

        public bool AutoModeSupported { get; internal set; }
    }
}
