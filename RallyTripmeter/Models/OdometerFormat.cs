namespace RallyTripmeter.Models
{
    /// <summary>
    /// Decimal places of the trip odometer; saved as its int value.
    /// </summary>
    public enum OdometerFormat
    {
        OneDecimal = 0,
        TwoDecimals = 1
    }
}
