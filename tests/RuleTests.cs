/*
 * Checks the formatting and unit-conversion helpers directly, and checks the odometer bounds and
 * the chronometer clock through Session. Preferences.Set stores a trip value that the restarted
 * app reads back, so a test can start near 999 without stepping up to it.
 */
using System;
using System.Collections.Generic;
using RallyTripmeter.Models;
using RallyTripmeter.Services;
using RallyTripmeter.Utils;
using Xamarin.Essentials;
using Xunit;
using static RallyTripmeter.Tests.Session;

namespace RallyTripmeter.Tests
{
    /// <summary>The rules that the jobs rest on, where a job's test does not already take them.</summary>
    public class RuleTests
    {
        [Fact]
        public void OdometerFormat_RoundsToItsDecimals_AndRefusesAnyOtherFormat()
        {
            // 12.346 with two decimals rounds to 12.35, and an enum value outside the defined
            // formats throws.
            Assert.Equal("12.3", 12.34.Format(OdometerFormat.OneDecimal));
            Assert.Equal("12.35", 12.346.Format(OdometerFormat.TwoDecimals));
            Assert.Throws<ArgumentOutOfRangeException>(() => 1.0.Format((OdometerFormat) 2));
        }

        [Fact]
        public void UnitType_ConvertsKilometresForImperialOnly_AndRefusesAnyOtherUnit()
        {
            Assert.Equal(10, 10.0.ToUnits(UnitType.Metrics));
            // Imperial multiplies kilometres by about 0.62137, so 10 km gives 6.2137; MsTokmh
            // multiplies by 3.6, so 10 gives 36.
            Assert.Equal(6.2137, 10.0.ToUnits(UnitType.Imperial), 4);
            Assert.Equal(36, 10.0.MsTokmh(), 6);
            Assert.Throws<ArgumentOutOfRangeException>(() => 1.0.ToUnits((UnitType) 2));
        }

        [Fact]
        public void Trip_SteppedBelowZeroOrPast999_BecomesZero()
        {
            using (var phone = new Session())
            {
                // Stepping down from zero stays at 0.0.
                Assert.StartsWith("OdometerCanvas: 0.0", Line(phone.Do("key VolumeDown", "screen"), "OdometerCanvas"));

                // 998.95 plus one step of 0.1 is 999.05, past 999, so the trip reads 0.0.
                Preferences.Set("pref_odometer", 998.95);
                phone.Restart();
                Assert.StartsWith("OdometerCanvas: 0.0", Line(phone.Do("key VolumeUp", "screen"), "OdometerCanvas"));
            }
        }

        [Fact]
        public void GpsDistance_StartsTheTripAgainPast999Km()
        {
            using (var phone = new Session())
            {
                // Two fixes of about 0.1 km each take 998.9 past 999, after which the trip reads
                // 0.1; these fixes carry no bearing value.
                Preferences.Set("pref_odometer", 998.9);
                phone.Restart();
                var screen = phone.Do("sats 7 9", "fix 38.7000 -9.1400 20", "fix 38.7009 -9.1400 20",
                    "fix 38.7018 -9.1400 20", "screen");
                Assert.StartsWith("OdometerCanvas: 0.1", Line(screen, "OdometerCanvas"));
            }
        }

        [Fact]
        public void Chronometer_CountsTheTimeTheAppWasClosed()
        {
            using (var phone = new Session())
            {
                // The 2.2 seconds pass while the app is closed, yet the restarted chronometer
                // shows them.
                phone.Do("tap Menu", "choose Chrono Start", "tap Menu", "choose Exit", "wait 2.2");
                phone.Restart();
                Assert.Matches("Chronometer: 00:00:0[2-4]", Line(phone.Do("screen"), "Chronometer"));
            }
        }

        [Fact]
        public void ServiceContainer_RefusesWhatIsNotRegistered_UnlessAskedNotTo()
        {
            // Resolve throws for a type that was never registered, unless it is passed false, in
            // which case it returns null.
            Assert.Throws<KeyNotFoundException>(() => ServiceContainer.Resolve<IFormattable>());
            Assert.Null(ServiceContainer.Resolve<IFormattable>(false));
        }
    }
}
