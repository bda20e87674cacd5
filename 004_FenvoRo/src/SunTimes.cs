using System;
using System.Device.Location;

namespace FenvoRo
{
    /// <summary>
    /// The machine's position (from the OS location service) and the sunrise and sunset of a day at a
    /// place, by the sunrise equation (solar mean anomaly, equation of centre, declination and hour
    /// angle at -0.833 degrees for refraction and the sun's radius). Times are returned in local time.
    /// </summary>
    public class SunTimes
    {
        private static readonly SunTimes _instance = new SunTimes();
        private GeoCoordinateWatcher mWatcher;

        /// <summary>360 while no position is known.</summary>
        public double mLatitude = 360;
        public double mLongitude = 360;

        public static SunTimes Instance
        {
            get { return _instance; }
        }

        /// <summary>Starts watching the position; mLatitude/mLongitude follow each report.</summary>
        public void GetLatitude()
        {
            StopWatch();
            mWatcher = new GeoCoordinateWatcher();
            mWatcher.PositionChanged += (sender, e) =>
            {
                mLatitude = e.Position.Location.Latitude;
                mLongitude = e.Position.Location.Longitude;
            };
            mWatcher.Start();
        }

        public void StopWatch()
        {
            if (mWatcher != null)
            {
                mWatcher.Stop();
                mWatcher.Dispose();
                mWatcher = null;
            }
        }

        /// <summary>
        /// Sunrise and sunset on the calendar day of <paramref name="date"/> at a latitude and an east
        /// longitude in degrees. isSunrise/isSunset are false when the sun does not rise or set that day:
        /// under the midnight sun the day runs from midnight to midnight; in the polar night both times are solar noon.
        /// </summary>
        public void CalculateSunRiseSetTimes(double lat, double lon, DateTime date, out DateTime riseTime, out DateTime setTime, out bool isSunrise, out bool isSunset)
        {
            const double J2000 = 2451545.0;
            double rad = Math.PI / 180;

            // days from J2000 to the mean solar noon of the day at this longitude
            double meanNoon = date.Date.ToOADate() + 2415018.5 + 0.5 - J2000 - lon / 360;
            double m = (357.5291 + 0.98560028 * meanNoon) % 360;
            double c = 1.9148 * Math.Sin(m * rad) + 0.0200 * Math.Sin(2 * m * rad) + 0.0003 * Math.Sin(3 * m * rad);
            double lambda = (m + c + 180 + 102.9372) % 360;
            double transit = J2000 + meanNoon + 0.0053 * Math.Sin(m * rad) - 0.0069 * Math.Sin(2 * lambda * rad);
            double sinDecl = Math.Sin(lambda * rad) * Math.Sin(23.4397 * rad);
            double cosDecl = Math.Cos(Math.Asin(sinDecl));
            double cosHourAngle = (Math.Sin(-0.833 * rad) - Math.Sin(lat * rad) * sinDecl) / (Math.Cos(lat * rad) * cosDecl);

            isSunrise = isSunset = Math.Abs(cosHourAngle) <= 1;
            if (isSunrise)
            {
                double hourAngle = Math.Acos(cosHourAngle) / rad;
                riseTime = FromJulian(transit - hourAngle / 360);
                setTime = FromJulian(transit + hourAngle / 360);
            }
            else if (cosHourAngle < -1)
            {
                riseTime = date.Date;
                setTime = date.Date.AddDays(1);
            }
            else
            {
                riseTime = setTime = FromJulian(transit);
            }
        }

        private static DateTime FromJulian(double julianDay)
        {
            return DateTime.SpecifyKind(DateTime.FromOADate(julianDay - 2415018.5), DateTimeKind.Utc).ToLocalTime();
        }
    }
}
