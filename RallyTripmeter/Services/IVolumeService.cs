/*
 * Contract exposing paired start and end events for volume up and volume down, each carrying
 * IncrementOdometerArgs to subscribers.
 */
using System;
using RallyTripmeter.Models;

namespace RallyTripmeter.Services
{
    public interface IVolumeService
    {
        event EventHandler<IncrementOdometerArgs> StartVolumeUp;
        event EventHandler<IncrementOdometerArgs> EndVolumeUp;
        event EventHandler<IncrementOdometerArgs> StartVolumeDown;
        event EventHandler<IncrementOdometerArgs> EndVolumeDown;
    }
}
