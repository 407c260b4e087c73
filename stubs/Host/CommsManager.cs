// Stands in for the host program's comms manager: it keeps the comms device types that the
// comms add-ins register, and gives the Ethernet settings control the free IP addresses
// (this machine's loopback and its own IPv4 addresses) and the names of the units found there.
using System.Collections;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using KTMidas;

namespace Host
{
    public class CommsManager : IKT_CommsManagerSetUp2, IKT_CommsManager, IKT_CommsManagerEthernetValidation
    {
        readonly ArrayList m_DeviceTypes = new ArrayList();
        readonly ArrayList m_Addresses = new ArrayList();
        readonly Hashtable m_PortNames = new Hashtable();

        public CommsManager()
        {
            m_Addresses.Add("127.0.0.1");
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
                    if (ua.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ua.Address)
                        && !m_Addresses.Contains(ua.Address.ToString()))
                        m_Addresses.Add(ua.Address.ToString());
        }

        public ArrayList DeviceTypes { get { return m_DeviceTypes; } }

        public IKT_CommsDeviceType2 FindDeviceType(string Name)
        {
            foreach (IKT_CommsDeviceType2 type in m_DeviceTypes)
                if (type.CommsDeviceTypeName == Name) return type;
            return null;
        }

        public void AddCommsDeviceType(IKT_CommsDeviceType2 DeviceType)
        {
            if (!m_DeviceTypes.Contains(DeviceType)) m_DeviceTypes.Add(DeviceType);
        }

        public void RemoveCommsDeviceType(IKT_CommsDeviceType2 DeviceType)
        {
            m_DeviceTypes.Remove(DeviceType);
        }

        public void ListFreeAddresses(string CurrentAddress, ComboBox List)
        {
            List.Items.Add("Not Assigned");
            foreach (string address in m_Addresses)
                List.Items.Add(address);
        }

        public Hashtable PortNames { get { return m_PortNames; } }
    }
}
