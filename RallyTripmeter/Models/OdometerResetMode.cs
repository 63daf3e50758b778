namespace RallyTripmeter.Models
{
    /// <summary>
    /// How the trip odometer is reset: from the menu, by holding the reset zone, or by a tap on it.
    /// </summary>
    public enum OdometerResetMode
    {
        Menu,
        Delayed,
        Immediate
    }
}
