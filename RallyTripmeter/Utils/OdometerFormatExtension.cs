/*
 * Formats an odometer value with one or two decimals in the current culture, e.g. 12.346 becomes
 * "12.3" or "12.35". Any other OdometerFormat value throws ArgumentOutOfRangeException.
 */
using System;
using RallyTripmeter.Models;

namespace RallyTripmeter.Utils
{
    public static class OdometerFormatExtension
    {
        public static string Format(this double odometer, OdometerFormat type)
        {
            switch (type)
            {
                case OdometerFormat.OneDecimal:
                    return $"{odometer:0.0}";
                case OdometerFormat.TwoDecimals:
                    return $"{odometer:0.00}";
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
