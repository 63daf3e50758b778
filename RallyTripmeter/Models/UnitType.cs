namespace RallyTripmeter.Models
{
    /// <summary>
    /// Units used to show distances and speeds; they are always kept in km and km/h.
    /// </summary>
    public enum UnitType
    {
        Metrics,
        Imperial
    }
}
