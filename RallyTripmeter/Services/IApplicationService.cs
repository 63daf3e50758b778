namespace RallyTripmeter.Services
{
    /// <summary>
    /// Platform hooks to close the app and to open the device's location settings.
    /// </summary>
    public interface IApplicationService
    {
        void CloseApplication();
        void GoToDeviceSettings();
    }
}
