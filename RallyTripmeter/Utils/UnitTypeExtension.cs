/*
 * Unit helpers: MsTokmh multiplies by 3.6, so 10 m/s gives 36 km/h, and KmToMi converts kilometres
 * to miles. ToUnits returns Metrics values unchanged, converts Imperial values to miles and throws
 * for anything else.
 */
using System;

using RallyTripmeter.Models;

namespace RallyTripmeter.Utils
{
    public static class UnitTypeExtension
    {
        public static double MsTokmh(this double value)
        {
            return value * 3.6;
        }

        public static double KmToMi(this double value)
        {
            return value * 0.621371192;
        }

        public static double ToUnits(this double value, UnitType type)
        {
            switch (type)
            {
                case UnitType.Metrics:
                    return value;
                case UnitType.Imperial:
                    return value.KmToMi();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
