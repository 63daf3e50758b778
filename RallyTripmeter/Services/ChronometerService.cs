/*
 * Keeps a stopwatch whose elapsed total and running flag live in preferences, so the count carries
 * across app restarts. A one-second timer calls TimerTickHandler. Each tick adds the time since
 * the stored start moment to the stored total and moves the start moment forward. It then sends
 * the total to ChronometerHandler subscribers. Start, Stop, Resume and Reset drive the timer and
 * the persisted flag.
 */
using System;
using System.Timers;
using Xamarin.Essentials;
using Device = Xamarin.Forms.Device;

namespace RallyTripmeter.Services
{
    public class ChronometerService : IChronometerService
    {
        public event EventHandler<TimeSpan> ChronometerHandler;
        /// <summary>
        /// Elapsed is raised on a thread-pool thread, so ChronometerHandler subscribers are called
        /// off the UI thread.
        /// </summary>
        private readonly Timer _timer;

        private bool _isRunning;

        /// <summary>
        /// Stored with DateTime.ToBinary; a stored 0 reads as null, and assigning null leaves the
        /// stored value unchanged.
        /// </summary>
        private DateTime? StartDateTime
        {
            get
            {
                var time = Preferences.Get("pref_chronometer_start_time", default(long));
                return time != 0 ? DateTime.FromBinary(time) : (DateTime?) null;
            }
            set
            {
                if (value.HasValue)
                {
                    Preferences.Set("pref_chronometer_start_time", value.Value.ToBinary());
                }
            }
        }

        private TimeSpan TimeSpan
        {
            get => TimeSpan.FromTicks(Preferences.Get("pref_chronometer_timespan", default(long)));
            set => Preferences.Set("pref_chronometer_timespan", value.Ticks);
        }

        public bool IsRunning
        {
            get => _isRunning;
            private set
            {
                Preferences.Set("pref_chronometer_is_running", value);
                _isRunning = value;
            }
        }

        public ChronometerService()
        {
            _timer = new Timer
            {
                AutoReset = true,
                Interval = 1000
            };
        }

        public void Start()
        {
            // The stored flag tells a continuation from a fresh start. A chronometer left running
            // keeps its old start moment, so time spent while the app was closed is counted.
            // Otherwise counting begins now and the stopped gap is left out.
            IsRunning = Preferences.Get("pref_chronometer_is_running", default(bool));

            if (!IsRunning)
            {
                StartDateTime = DateTime.Now;
            }

            IsRunning = true;
            _timer.Elapsed += TimerTickHandler;
            _timer.Start();
            // An immediate tick sends the current total to listeners without waiting a second.
            TimerTickHandler(this, null);
        }

        public void Resume()
        {
            IsRunning = Preferences.Get("pref_chronometer_is_running", default(bool));

            // Only a chronometer stored as running is restarted.
            if (IsRunning)
            {
                Start();
            }
        }

        public void Stop(bool sleep = false)
        {
            // Counts the time since the last tick before the stopwatch stops.
            TimerTickHandler(this, null);

            // IF sleep mode and chrono is running, IsRunning must be still true for resume
            // ELSE IsRunning false
            IsRunning = sleep && Preferences.Get("pref_chronometer_is_running", default(bool));

            _timer.Elapsed -= TimerTickHandler;
            _timer.Stop();
        }

        public void Reset()
        {
            // Stopping first adds the last slice and halts the timer before the total is cleared.
            Stop();

            StartDateTime = null;
            TimeSpan = System.TimeSpan.Zero;

            // Listeners receive zero, so displays show the cleared time.
            ChronometerHandler?.Invoke(this, TimeSpan);
        }

        private void TimerTickHandler(object sender, ElapsedEventArgs arg)
        {
            var currentTimeSpan = TimeSpan;

            // Each tick adds only the slice since the previous tick: total 00:10:00 with start
            // 12:00:00, ticked at 12:00:01, gives total 00:10:01 and start 12:00:01. When stopped,
            // the stored total is just resent.
            if (IsRunning && StartDateTime.HasValue)
            {
                var now = DateTime.Now;
                currentTimeSpan += now - StartDateTime.Value;
                StartDateTime = now;
                TimeSpan = currentTimeSpan;
            }

            ChronometerHandler?.Invoke(this, TimeSpan);
        }
    }
}
