namespace RallyTripmeter.Models
{
    /// <summary>
    /// Satellite status: ready while satellites are used in the fix.
    /// </summary>
    public class GpsStatus
    {
        public bool IsReady { get; set; }

        public int SatellitesFixedCount { get; set; }

        public int SatellitesCount { get; set; }
    }
}
