namespace RallyTripmeter.Models
{
    /// <summary>
    /// One location fix: position in degrees, speed in km/h and bearing in degrees, null when the
    /// fix has none.
    /// </summary>
    public class GpsData
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Speed { get; set; }

        public double? Bearing { get; set; }
    }
}
