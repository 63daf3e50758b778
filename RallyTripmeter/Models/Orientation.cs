namespace RallyTripmeter.Models
{
    /// <summary>
    /// Screen orientation chosen in the settings; saved as its int value.
    /// </summary>
    public enum Orientation
    {
        Portrait,
        Landscape
    }
}
