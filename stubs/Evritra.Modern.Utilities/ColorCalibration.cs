// Stand-in for the display colour calibration device (the screen's colour temperature, in kelvin):
// it keeps the temperature last set and gives it back.
namespace Evritra.Modern.Utilities
{
    public class ColorCalibration
    {
        public enum BroadcastChange
        {
            delay,
            normal
        }

        private double _temperature = 6500;

        public double GetColorTemperature(bool refresh)
        {
            return _temperature;
        }

        /// <summary>Moves the display from <paramref name="current"/> to <paramref name="target"/> kelvin.</summary>
        public void SetColorTemperature(int target, int current)
        {
            _temperature = target;
        }

        public void SetColorTemperature(int target, int current, int broadcast)
        {
            SetColorTemperature(target, current);
        }
    }
}
