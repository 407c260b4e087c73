// Stand-in for the host framework's device port configuration
// (KTMidas.IKT_DevicePortConfiguration2 and KTMidas.Comms.CKT_DevicePortConfiguration2):
// which port a device is assigned to, the comms device of that port, and the details
// the host shows for the device (type, unit name, address, off-line state).
using System;
using System.Collections;

namespace KTMidas
{
    public interface IKT_DevicePortConfiguration2 : IDisposable, ICloneable
    {
        string DeviceType { get; set; }
        string UnitName { get; set; }
        ArrayList CommsDeviceTypes { get; }
        short UnitAddress { get; set; }
        string AssignedPort { get; set; }
        IKT_ManagedCommsDevice CommsDevice { get; set; }
        bool UnitOffLine { get; set; }
    }
}

namespace KTMidas.Comms
{
    public class CKT_DevicePortConfiguration2 : IKT_DevicePortConfiguration2
    {
        private ArrayList m_CommsDeviceTypes = new ArrayList();

        public string DeviceType { get; set; } = "";
        public string UnitName { get; set; } = "";
        public ArrayList CommsDeviceTypes { get { return m_CommsDeviceTypes; } }
        public short UnitAddress { get; set; }
        public string AssignedPort { get; set; } = "";
        public IKT_ManagedCommsDevice CommsDevice { get; set; }
        public bool UnitOffLine { get; set; } = true;

        public object Clone()
        {
            CKT_DevicePortConfiguration2 copy = (CKT_DevicePortConfiguration2)MemberwiseClone();
            copy.m_CommsDeviceTypes = (ArrayList)m_CommsDeviceTypes.Clone();
            return copy;
        }

        public void Dispose()
        {
            CommsDevice = null;
        }
    }
}
