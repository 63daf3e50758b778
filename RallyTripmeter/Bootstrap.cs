using System;
using RallyTripmeter.Services;

namespace RallyTripmeter
{
    /// <summary>
    /// Bootstrap helper
    /// </summary>
    public static class Bootstrap
    {
        /// <summary>
        /// Initialize services
        /// </summary>
        /// <param name="gpsService"></param>
        /// <param name="applicationService"></param>
        /// <param name="volumeService"></param>
        /// <param name="orientationService"></param>
        /// <param name="logger"></param>
        public static void Begin(Func<IGpsService> gpsService, Func<IApplicationService> applicationService, Func<IVolumeService> volumeService,
            Func<IOrientationService> orientationService, Func<IDeviceLoggerService> logger)
        {
            // Registers a delegate for a service that has been already initialized in platform project
            ServiceContainer.Register<IGpsService>(gpsService);
            ServiceContainer.Register<IApplicationService>(applicationService);
            ServiceContainer.Register<IVolumeService>(volumeService);
            ServiceContainer.Register<IOrientationService>(orientationService);
            // Each delegate is stored rather than invoked, so the platform object it returns must
            // exist by the time the service is first resolved.
            ServiceContainer.Register<IDeviceLoggerService>(logger);
            
            // Register a service instance created right away
            ServiceContainer.Register<IChronometerService>(new ChronometerService());
        }
    }
}
