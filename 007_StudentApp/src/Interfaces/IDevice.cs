namespace StudentApp.Interfaces
{
    /// <summary>
    /// The device's own identifier, sent when the device is registered for the user.
    /// </summary>
    public interface IDevice
    {
        string GetIdentifier();
    }
}
