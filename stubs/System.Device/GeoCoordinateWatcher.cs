// Stand-in for the OS location service (System.Device.Location). The machine's position is the setting
// GEO_POSITION ("latitude,longitude" in degrees, east and north positive); without it no position is reported.
using System;
using System.Globalization;

namespace System.Device.Location
{
    public class GeoCoordinate
    {
        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public class GeoPosition<T>
    {
        public GeoPosition(T position)
        {
            Location = position;
        }

        public T Location { get; }
    }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPositionChangedEventArgs(GeoPosition<T> position)
        {
            Position = position;
        }

        public GeoPosition<T> Position { get; }
    }

    public class GeoCoordinateWatcher : IDisposable
    {
        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;

        /// <summary>Starts the service; the position of the setting, when there is one, is reported at once.</summary>
        public void Start()
        {
            var fields = (Environment.GetEnvironmentVariable("GEO_POSITION") ?? string.Empty).Split(',');
            if (fields.Length == 2
                && double.TryParse(fields[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                && double.TryParse(fields[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
            {
                PositionChanged?.Invoke(this, new GeoPositionChangedEventArgs<GeoCoordinate>(
                    new GeoPosition<GeoCoordinate>(new GeoCoordinate(latitude, longitude))));
            }
        }

        /// <summary>Stops the service: nothing is reported after this.</summary>
        public void Stop()
        {
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
