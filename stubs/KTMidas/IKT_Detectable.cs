// Stand-in for the host framework's detection interface (KTMidas.IKT_Detectable): the host
// asks an add-in whether a unit answers on a port and gets "port type name" back in Devices.
using System.Collections;

namespace KTMidas
{
    public interface IKT_Detectable
    {
        bool Detect(string PortName, ref Hashtable Devices);
    }
}
