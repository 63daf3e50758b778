/*
 * Drives the app through Session with text commands such as taps, key presses, GPS fixes and
 * waits, and checks the text each batch of commands prints. Each test opens its own Session, which
 * starts the app on a new temporary data folder and, unless told otherwise, presses Back past the
 * tutorial. Restart starts the app again on the same data, so tests use it to check what is saved.
 * Line picks the last line that names an element, so when one batch prints several screens, the
 * latest one is checked.
 */
using System.IO;
using System.Linq;
using SkiaSharp;
using Xunit;
using static RallyTripmeter.Tests.Session;

namespace RallyTripmeter.Tests
{
    /// <summary>One test a job of the app, each driven through MainActivity on the stand-in phone.</summary>
    public class JobTests
    {
        /// <summary>
        /// Picks the Settings entry from the action sheet that tapping Menu prints; most tests
        /// reach the settings screen as "tap Menu" followed by this.
        /// </summary>
        private const string Settings = "choose Settings";

        [Fact]
        public void Start_ShowsTheTutorialOnTheFirstStartOnly_ThenTheMainScreen()
        {
            // pastTutorial false keeps the tutorial up, as on a first start with empty
            // preferences.
            using (var phone = new Session(pastTutorial: false))
            {
                Assert.Contains("== Help ==", phone.Do("screen"));
                Assert.Contains("orientation requested: Portrait", phone.Output);

                // Back leaves the tutorial; with no distance yet the odometer reads 0.0.
                var main = phone.Do("key Back", "screen");
                Assert.Contains("Main Page Appeared", main);
                Assert.StartsWith("OdometerCanvas: 0.0", Line(main, "OdometerCanvas"));
                Assert.Contains("screen kept on: yes", main);

                // Restart keeps the preferences, so the tutorial, already passed, is skipped and
                // the main screen opens directly.
                phone.Restart();
                Assert.Contains("== Rally Tripmeter ==", phone.Do("screen"));
            }
        }

        [Fact]
        public void GpsFixes_AddTheDistanceAndShowSpeedHeadingAndMaxSpeed()
        {
            using (var phone = new Session())
            {
                // Each fix moves 0.0009 degrees north, about 0.1 km, so three fixes add two steps
                // of 0.1, giving 0.2. The third value, 20, is expected to show as 72, which is 20
                // times 3.6, the factor MsTokmh is checked against in RuleTests; the fourth, 45,
                // is expected as the bearing.
                var screen = phone.Do("sats 7 9", "fix 38.7000 -9.1400 20 45", "fix 38.7009 -9.1400 20 45",
                    "fix 38.7018 -9.1400 20 45", "screen");
                Assert.StartsWith("OdometerCanvas: 0.2", Line(screen, "OdometerCanvas"));
                Assert.StartsWith("Speed: 72", Line(screen, "Speed"));
                Assert.StartsWith("Bearing: 45°", Line(screen, "Bearing"));

                // At a third value of 1 the speed reads 0, and the bearing keeps its last value of
                // 45 instead of taking 90.
                screen = phone.Do("fix 38.7027 -9.1400 1 90", "screen");
                Assert.StartsWith("Speed: 0", Line(screen, "Speed"));
                Assert.StartsWith("Bearing: 45°", Line(screen, "Bearing"));

                // The settings screen shows the stored values: both odometers got the same 0.2,
                // and the highest speed seen, 72, was kept.
                screen = phone.Do("tap Menu", Settings, "screen");
                Assert.Equal("TotalOdometer: 0.2", Line(screen, "TotalOdometer"));
                Assert.Equal("ResettableOdometer: 0.2", Line(screen, "ResettableOdometer"));
                Assert.Equal("MaxSpeed: 72", Line(screen, "MaxSpeed"));
            }
        }

        [Fact]
        public void GpsStatus_ShowsSatellitesWhenEnabled_AndProviderOffMakesTheGpsNotReady()
        {
            using (var phone = new Session())
            {
                // Satellites stay hidden until their switch is turned on, even when counts are
                // given.
                Assert.EndsWith("(hidden)", Line(phone.Do("sats 5 8", "screen"), "Satellites"));

                // The counts are sent again after the switch is turned on; a single fix with 20 is
                // enough for the speed to read 72.
                var screen = phone.Do("tap Menu", Settings, "tap SatellitesSwitch", "key Back", "sats 5 8",
                    "fix 38.7 -9.14 20 90", "screen");
                Assert.Equal("Satellites: 5/8", Line(screen, "Satellites"));
                Assert.StartsWith("Speed: 72", Line(screen, "Speed"));

                // Turning the provider off zeroes the counts and the speed and drops the last
                // bearing.
                screen = phone.Do("gps off", "screen");
                Assert.Equal("Satellites: 0/0", Line(screen, "Satellites"));
                Assert.StartsWith("Speed: 0", Line(screen, "Speed"));
                Assert.DoesNotContain("90°", Line(screen, "Bearing"));
            }
        }

        [Fact]
        public void NoGpsAccess_ShowsTheDialog_WhoseSettingsButtonOpensTheLocationSettings()
        {
            // Started on the tutorial so that the GPS check happens when Back leaves it.
            using (var phone = new Session(pastTutorial: false))
            {
                Assert.Contains("alert: No GPS access", phone.Do("gps off", "key Back"));
                // The dialog's Settings button opens the system location settings page.
                Assert.Contains("opens android.settings.LOCATION_SOURCE_SETTINGS", phone.Do("choose Settings"));
            }
        }

        [Fact]
        public void TripZones_StepTheTripWhileHeld_AndStopOnRelease()
        {
            using (var phone = new Session())
            {
                // A press steps once at once and keeps stepping while held: 1.2 seconds held gives
                // two steps of 0.1, and the 1.2 seconds after release add none.
                var screen = phone.Do("press OdometerUp", "wait 1.2", "release OdometerUp", "wait 1.2", "screen");
                Assert.StartsWith("OdometerCanvas: 0.2", Line(screen, "OdometerCanvas"));

                // Pressed and released at once, the zone steps just once, down to 0.1.
                screen = phone.Do("press OdometerDown", "release OdometerDown", "screen");
                Assert.StartsWith("OdometerCanvas: 0.1", Line(screen, "OdometerCanvas"));

                // With two decimals a step is 0.01, so one step up from 0.1 reads 0.11.
                screen = phone.Do("tap Menu", Settings, "tap Two decimals", "key Back", "press OdometerUp",
                    "release OdometerUp", "screen");
                Assert.StartsWith("OdometerCanvas: 0.11", Line(screen, "OdometerCanvas"));
            }
        }

        [Fact]
        public void VolumeKeys_StepTheTripUpAndDown()
        {
            using (var phone = new Session())
            {
                // Each volume key press is one step of 0.1: two up give 0.2, and one down leaves
                // 0.1.
                Assert.StartsWith("OdometerCanvas: 0.2", Line(phone.Do("key VolumeUp", "key VolumeUp", "screen"), "OdometerCanvas"));
                Assert.StartsWith("OdometerCanvas: 0.1", Line(phone.Do("key VolumeDown", "screen"), "OdometerCanvas"));
            }
        }

        [Fact]
        public void TripReset_FollowsTheResetMode()
        {
            using (var phone = new Session())
            {
                // In the default mode a tap on the reset zone leaves the trip at 0.1; only the
                // menu's Trip Reset clears it.
                var screen = phone.Do("key VolumeUp", "tap OdometerReset", "screen");
                Assert.StartsWith("OdometerCanvas: 0.1", Line(screen, "OdometerCanvas"));
                screen = phone.Do("tap Menu", "choose Trip Reset", "screen");
                Assert.StartsWith("OdometerCanvas: 0.0", Line(screen, "OdometerCanvas"));

                // In tap-to-reset mode one tap clears the trip.
                screen = phone.Do("tap Menu", Settings, "tap Tap to reset", "key Back", "key VolumeUp", "tap OdometerReset", "screen");
                Assert.StartsWith("OdometerCanvas: 0.0", Line(screen, "OdometerCanvas"));

                // In hold-to-reset mode a 1-second hold released early does not reset, even 2.5
                // seconds later, while a 3.5-second hold does.
                screen = phone.Do("tap Menu", Settings, "tap Hold to reset", "key Back", "key VolumeUp",
                    "press OdometerReset", "wait 1", "release OdometerReset", "wait 2.5", "screen");
                Assert.StartsWith("OdometerCanvas: 0.1", Line(screen, "OdometerCanvas"));
                screen = phone.Do("press OdometerReset", "wait 3.5", "release OdometerReset", "screen");
                Assert.StartsWith("OdometerCanvas: 0.0", Line(screen, "OdometerCanvas"));

                // Held on past the countdown, the odometer draws the trip again as soon as it is reset.
                var held = Path.Combine(Path.GetTempPath(), "held.png");
                var released = Path.Combine(Path.GetTempPath(), "released.png");
                // The trip is stepped while the zone is still held after the reset, and the
                // picture taken then must match the one after release byte for byte.
                phone.Do("press OdometerReset", "wait 3.5", "key VolumeUp", "shot " + held, "release OdometerReset", "shot " + released);
                Assert.Equal(File.ReadAllBytes(released), File.ReadAllBytes(held));
            }
        }

        [Fact]
        public void Chronometer_StartsStopsResets_KeepsItsTime_PausesAsleep_AndStopsWhenHidden()
        {
            using (var phone = new Session())
            {
                // Runs for about 2.2 seconds, then stops; the stopped time must not move
                // afterwards.
                phone.Do("tap Menu", "choose Chrono Start", "wait 2.2", "tap Menu", "choose Chrono Stop");
                var stopped = Line(phone.Do("screen"), "Chronometer");
                Assert.NotEqual("Chronometer: 00:00:00", stopped);
                Assert.Equal(stopped, Line(phone.Do("wait 1.2", "screen"), "Chronometer"));

                // The stopped time survives a restart, and Chrono Reset sets it back to zero.
                phone.Restart();
                Assert.Equal(stopped, Line(phone.Do("screen"), "Chronometer"));
                Assert.Equal("Chronometer: 00:00:00", Line(phone.Do("tap Menu", "choose Chrono Reset", "screen"), "Chronometer"));

                // While asleep the shown time does not change, but after resume it includes the
                // 2.2 seconds spent asleep; the range 2 to 4 leaves slack for timing.
                phone.Do("tap Menu", "choose Chrono Start", "sleep");
                var asleep = Line(phone.Do("screen"), "Chronometer");
                Assert.Equal(asleep, Line(phone.Do("wait 2.2", "screen"), "Chronometer"));
                Assert.Matches("Chronometer: 00:00:0[2-4]", Line(phone.Do("resume", "screen"), "Chronometer"));

                // Hiding the chronometer in settings also stops its shown time from updating.
                phone.Do("tap Menu", Settings, "tap ChronometerSwitch", "key Back");
                var hidden = Line(phone.Do("screen"), "Chronometer");
                Assert.EndsWith("(hidden)", hidden);
                Assert.Equal(hidden, Line(phone.Do("wait 1.2", "screen"), "Chronometer"));
            }
        }

        [Fact]
        public void Menu_OffersWhatTheStateAllows_AndExitClosesTheApp()
        {
            using (var phone = new Session())
            {
                // With the chronometer stopped, the sheet offers Chrono Start and Chrono Reset.
                Assert.Contains("[Trip Reset][Chrono Start][Chrono Reset][Settings][Help][Exit][Cancel]", phone.Do("tap Menu"));
                // Once running, Chrono Stop replaces Chrono Start and Chrono Reset is not offered;
                // the restart that follows keeps it running.
                Assert.Contains("[Trip Reset][Chrono Stop][Settings]", phone.Do("choose Chrono Start", "tap Menu"));
                phone.Restart();
                Assert.Contains("[Trip Reset][Chrono Stop][Settings]", phone.Do("tap Menu"));
                Assert.Contains("== Help ==", phone.Do("choose Help", "screen"));

                // With tap-to-reset mode and the chronometer hidden, the sheet drops Trip Reset
                // and the chronometer entries.
                phone.Do("key Back", "tap Menu", Settings, "tap Tap to reset", "tap ChronometerSwitch", "key Back");
                Assert.Contains("action sheet: [Settings][Help][Exit][Cancel]", phone.Do("tap Menu"));

                // Exit closes the app, which the handset then reports as off.
                Assert.Contains("app closed", phone.Do("choose Exit"));
                Assert.True(phone.IsOff);
            }
        }

        [Fact]
        public void Settings_AreSavedAndSeenByTheMainScreen_AndTheResetsClearTheirValues()
        {
            using (var phone = new Session())
            {
                // Two fixes give about 0.1 km at 72 km/h. In miles, 0.1 km is about 0.062, shown
                // with two decimals as 0.06, and 72 km/h is about 44.7 mph, shown as 45. The
                // satellite switch turns on the count that is hidden by default, so after the
                // restart it reads 0/0 until new counts arrive.
                phone.Do("sats 7 9", "fix 38.7000 -9.1400 20 45", "fix 38.7009 -9.1400 20 45", "tap Menu", Settings,
                    "tap Two decimals", "tap Miles", "tap ClockSwitch", "tap CapSwitch", "tap SpeedSwitch", "tap SatellitesSwitch");
                phone.Restart();
                var screen = phone.Do("screen");
                Assert.StartsWith("OdometerCanvas: 0.06", Line(screen, "OdometerCanvas"));
                Assert.EndsWith("(hidden)", Line(screen, "Clock"));
                Assert.EndsWith("(hidden)", Line(screen, "Bearing"));
                Assert.EndsWith("(hidden)", Line(screen, "Speed"));
                Assert.Equal("Units: mph (hidden)", Line(screen, "Units"));
                Assert.Equal("Satellites: 0/0", Line(screen, "Satellites"));

                screen = phone.Do("tap Menu", Settings, "screen");
                Assert.Contains("(x) Two decimals", screen);
                Assert.Contains("(x) Miles", screen);
                Assert.Equal("MaxSpeed: 45", Line(screen, "MaxSpeed"));

                // The resettable, trip and max-speed resets clear their own values and leave the
                // total odometer untouched.
                screen = phone.Do("tap Reset resettable", "tap Reset trip", "tap Reset max speed", "screen");
                Assert.Equal("TotalOdometer: 0.06", Line(screen, "TotalOdometer"));
                Assert.Equal("ResettableOdometer: 0.00", Line(screen, "ResettableOdometer"));
                Assert.Equal("TripOdometer: 0.00", Line(screen, "TripOdometer"));
                Assert.Equal("MaxSpeed: 0", Line(screen, "MaxSpeed"));
            }
        }

        [Fact]
        public void Orientation_ChosenInSettings_IsAppliedNowAndAtTheNextStart()
        {
            using (var phone = new Session())
            {
                // Landscape is requested as soon as it is tapped, and again when the app restarts.
                Assert.Contains("orientation requested: Landscape", phone.Do("tap Menu", Settings, "tap Landscape"));
                Assert.Contains("orientation requested: Landscape", phone.Restart());
            }
        }

        [Fact]
        public void About_ShowsVersionDisplayAndDevice_AndItsLinkOpens()
        {
            using (var phone = new Session())
            {
                // The About page lists the app version, the display size and the device name, and
                // tapping its link opens it.
                var screen = phone.Do("tap Menu", Settings, "tap About", "screen");
                Assert.Contains("== About ==", screen);
                Assert.Contains("1.0", screen);
                Assert.Contains("1920x1080-3", screen);
                Assert.Contains("Stand-in Phone 10.0", screen);
                Assert.Contains("opens https://www.company.example/", phone.Do("tap https://www.company.example"));
            }
        }

        [Fact]
        public void Odometer_IsDrawnOnARealSkiaSurface()
        {
            using (var phone = new Session())
            {
                // The screenshot is written as a PNG and decoded with SkiaSharp; at least one pure
                // white pixel must show that something was drawn after the step.
                var file = Path.Combine(Path.GetTempPath(), "odometer.png");
                phone.Do("key VolumeUp", "shot " + file);
                using (var bitmap = SKBitmap.Decode(file))
                    Assert.Contains(bitmap.Pixels, p => p.Red == 255 && p.Green == 255 && p.Blue == 255);
            }
        }
    }
}
