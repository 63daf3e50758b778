/*
 * Each of the four On methods raises the event of the same name with args fixed for it. Start is
 * true for the two start events, and Increment is true for volume up and false for volume down, so
 * one handler can tell all four cases apart from the args alone. With no subscriber, nothing is
 * raised.
 */
using System;
using RallyTripmeter.Models;
using RallyTripmeter.Services;

namespace RallyTripmeter.Droid.Services
{
    /// <summary>
    /// Raised by MainActivity's key handlers: a press starts a hold and a release ends it.
    /// </summary>
    public class AndroidVolumeService : IVolumeService
    {
        public event EventHandler<IncrementOdometerArgs> StartVolumeUp;
        public event EventHandler<IncrementOdometerArgs> EndVolumeUp;
        public event EventHandler<IncrementOdometerArgs> StartVolumeDown;
        public event EventHandler<IncrementOdometerArgs> EndVolumeDown;

        public void OnStartVolumeUp()
        {
            StartVolumeUp?.Invoke(this, new IncrementOdometerArgs { Start = true, Increment = true });
        }

        public void OnEndVolumeUp()
        {
            EndVolumeUp?.Invoke(this, new IncrementOdometerArgs { Start = false, Increment = true });
        }

        public void OnStartVolumeDown()
        {
            StartVolumeDown?.Invoke(this, new IncrementOdometerArgs { Start = true, Increment = false });
        }

        public void OnEndVolumeDown()
        {
            EndVolumeDown?.Invoke(this, new IncrementOdometerArgs { Start = false, Increment = false });
        }
    }
}
