// Stand-in for the host framework's device type list (IKT_Application.GlobalDeviceList):
// the add-ins register their device types in it and remove them again.
namespace KTMidas
{
    public interface IKT_GlobalDeviceList
    {
        void AddDeviceType(IKT_DeviceType DeviceType);
        void RemoveDeviceType(IKT_DeviceType DeviceType);
    }
}
