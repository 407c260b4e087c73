// Stand-in for the host framework's device interface (KTMidas.IKT_NO_UI): a device without a
// window of its own, its name, type, dirty flag, host and port configuration.
namespace KTMidas
{
    public interface IKT_NO_UI
    {
        bool IsDirty { get; set; }
        IKT_DevicePortConfiguration2 DevicePortConfiguration { get; set; }
        string Name { get; set; }
        IKT_Application theApplication { get; set; }
        IKT_DeviceType DeviceType { get; }
    }
}
