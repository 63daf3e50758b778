using System;

namespace RallyTripmeter.Services
{
    /// <summary>
    /// Stopwatch that reports its elapsed time on every tick.
    /// </summary>
    public interface IChronometerService
    {
        event EventHandler<TimeSpan> ChronometerHandler;
        bool IsRunning { get; }
        void Start();
        void Resume();
        void Stop(bool sleep = false);
        void Reset();
    }
}
