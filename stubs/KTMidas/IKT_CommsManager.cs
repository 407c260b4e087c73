// Stand-in for the host framework's comms manager interfaces (KTMidas.IKT_CommsManager,
// IKT_CommsManagerSetUp, IKT_CommsManagerSetUp2, IKT_CommsManagerEthernetValidation),
// implemented by the host program's comms manager.
using System.Collections;
using System.Windows.Forms;

namespace KTMidas
{
    public interface IKT_CommsManager
    {
    }

    public interface IKT_CommsManagerSetUp
    {
    }

    public interface IKT_CommsManagerSetUp2 : IKT_CommsManagerSetUp
    {
        void AddCommsDeviceType(IKT_CommsDeviceType2 DeviceType);
        void RemoveCommsDeviceType(IKT_CommsDeviceType2 DeviceType);
    }

    public interface IKT_CommsManagerEthernetValidation
    {
        // Fills List with "Not Assigned" and then the free IP address strings.
        void ListFreeAddresses(string CurrentAddress, ComboBox List);
        // Address string -> display text of the unit found there.
        Hashtable PortNames { get; }
    }
}
