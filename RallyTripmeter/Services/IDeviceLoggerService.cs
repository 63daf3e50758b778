namespace RallyTripmeter.Services
{
    /// <summary>
    /// Writes to the device log.
    /// </summary>
    public interface IDeviceLoggerService
    {
        void Info(string tag, string message);
    }
}
