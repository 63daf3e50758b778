/*
 * Contract for a GPS source that reports readings and status changes through events once listening
 * is requested.
 */
using System;
using System.Threading.Tasks;
using RallyTripmeter.Models;

namespace RallyTripmeter.Services
{
    public interface IGpsService
    {
        event EventHandler<GpsData> GpsDataHandler;
        event EventHandler<GpsStatus> GpsStatusHandler;
        Task RequestGpsListening();
        Task RemoveGpsListening();
    }
}
