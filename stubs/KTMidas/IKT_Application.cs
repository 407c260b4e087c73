// Stand-in for the host framework's application interface (KTMidas.IKT_Application),
// implemented by the host program's main window.
namespace KTMidas
{
    public interface IKT_Application
    {
        IKT_CommsManager CommsManager { get; }
        // The device types the add-ins register (KTMidas IKT_GlobalDeviceList).
        IKT_GlobalDeviceList GlobalDeviceList { get; }
        // The open show document; an IKT_Document4 holds the non-user-removable devices.
        object ActiveDocument { get; }
    }
}
