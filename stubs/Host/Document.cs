// Stands in for the host program's show document: it keeps the devices that the user cannot
// remove (the STS and the Rapide).
using System.Collections;
using KTMidas;

namespace Host
{
    public class Document : IKT_Document4
    {
        readonly ArrayList m_Devices = new ArrayList();

        public ArrayList NonUserRemovableDevices { get { return m_Devices; } }

        public void AddNonUserRemovableDevice(IKT_NonUserRemovableDevice Device)
        {
            if (!m_Devices.Contains(Device)) m_Devices.Add(Device);
        }

        public void RemoveNonUserRemovableDevice(IKT_NonUserRemovableDevice Device)
        {
            m_Devices.Remove(Device);
        }
    }
}
