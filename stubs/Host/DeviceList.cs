// Stands in for the host program's global device list: it keeps the device types that the
// device add-ins register.
using System.Collections;
using KTMidas;

namespace Host
{
    public class DeviceList : IKT_GlobalDeviceList
    {
        readonly ArrayList m_DeviceTypes = new ArrayList();

        public ArrayList DeviceTypes { get { return m_DeviceTypes; } }

        public void AddDeviceType(IKT_DeviceType DeviceType)
        {
            if (!m_DeviceTypes.Contains(DeviceType)) m_DeviceTypes.Add(DeviceType);
        }

        public void RemoveDeviceType(IKT_DeviceType DeviceType)
        {
            m_DeviceTypes.Remove(DeviceType);
        }
    }
}
