namespace RallyTripmeter.Models
{
    /// <summary>
    /// Decimal places of the trip odometer; saved as its int value. Miles is the name the odometer
    /// drawing gives the one-decimal layout.
    /// </summary>
    public enum OdometerFormat
    {
        OneDecimal = 0,
        TwoDecimals = 1,
        Miles = OneDecimal
    }
}
